/*
 * Tests that aim the mouse at 3D points or drawn markers and hold buttons over time, for brushing,
 * hoof cleaning and running into a fence, plus one test that runs the Player program as a separate
 * process. Holds and waits are counted in frames of 1/60 s, so every threshold depends on how many
 * frames pass.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Zalnovan.Tests
{
    public class PhysicsTests
    {
        [Fact]
        public void HoldingTheBrushOnTheCoatCleansIt()
        {
            var game = Play.Start();
            Play.Click("Stáj"); Play.Wait(2);
            float clean = game.profile.cleanliness, bond = game.profile.bond;
            // WorldToScreenPoint counts y up from the bottom, while MoveMouse takes the top-down
            // coordinates of the GUI rects, hence Screen.height - y.
            Vector3 coat = Camera.main.WorldToScreenPoint(game.horse.visual.transform.Find("Srst").position);
            Input.MoveMouse(coat.x, Screen.height - coat.y); Play.Hold(KeyCode.Mouse0); Play.Wait(2); Play.Release(KeyCode.Mouse0);
            Assert.True(game.profile.cleanliness > clean + 15);
            Assert.True(game.profile.bond > bond);
        }

        [Fact]
        public void HoldingTheHoofPickOnEachMarkerCleansThatHoof()
        {
            var game = Play.Start();
            Play.Click("Stáj"); Play.Click("Kopytní háček"); Play.Wait(2);
            // The far hooves hide behind the near ones: turn the horse round with the right button for them.
            for (int side = 0; side < 2; side++)
            {
                for (int hoof = 0; hoof < 4; hoof++)
                {
                    if (game.hoovesDone[hoof]) continue;
                    var marker = Play.Drawn((hoof + 1).ToString()).rect;
                    Input.MoveMouse(marker.center.x, marker.center.y); Play.Hold(KeyCode.Mouse0); Play.Wait(2.5f); Play.Release(KeyCode.Mouse0);
                }
                // The first side should clean two hooves and the turned side the other two: 2 + 2
                // × side gives 2, then 4.
                Assert.Equal(2 + 2 * side, game.hoovesDone.Count(done => done));
                Input.MoveMouse(400, 450); Play.Hold(KeyCode.Mouse1);
                // Dragging with the right button from x 400 to 980 in steps of 20 (30 frames)
                // turns the horse round.
                for (int x = 400; x <= 980; x += 20) { Input.MoveMouse(x, 450); Engine.Frame(); }
                Play.Release(KeyCode.Mouse1); Play.Wait(3);
            }
            Assert.Equal(100, game.profile.hooves);
            // A ride wears the hooves down: the next visit starts each hoof anew, not from the last one's progress.
            game.profile.hooves = 40; Play.Press(KeyCode.Escape); Play.Click("Stáj"); Play.Wait(2);
            var first = Play.Drawn("1").rect; Input.MoveMouse(first.center.x, first.center.y); Play.Hold(KeyCode.Mouse0); Play.Wait(0.5f); Play.Release(KeyCode.Mouse0);
            // Half a second of holding should give progress between .01 and .2, with no hoof
            // marked done and the stored 40 left unchanged.
            Assert.InRange(game.careProgress, 0.01f, 0.2f); Assert.DoesNotContain(true, game.hoovesDone); Assert.Equal(40, game.profile.hooves);
        }

        [Fact]
        public void AFenceStopsTheHorse()
        {
            var game = Play.Start();
            Play.Click("Trénink"); Play.Click("Jet  →");
            // D is held until yaw is within 3° of 180, for at most 5 s; gait 4 is then chosen and
            // the horse must stay above z = -78.6 and nearly stand still.
            Play.Hold(KeyCode.D); Play.Until(() => System.Math.Abs(game.horse.yaw - 180) < 3, 5); Play.Release(KeyCode.D);
            Play.Press(KeyCode.Alpha4); Play.Wait(3);
            Assert.True(game.horse.transform.position.z > -78.6f);
            Assert.True(game.horse.speed < .1f);
        }

        [Fact]
        public void VerifyGoesPastTheYardCheckAsFarAsThePlaceholderArtAllows()
        {
            // A temporary HOME gives the process its own save location; closing input after "wait
            // 5" ends its command loop, so it quits and ReadToEnd returns.
            var player = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Player.dll") + " --verify") { RedirectStandardInput = true, RedirectStandardOutput = true, Environment = { ["HOME"] = Directory.CreateTempSubdirectory("zalnovan").FullName } });
            player.StandardInput.WriteLine("wait 5"); player.StandardInput.Close();
            string output = player.StandardOutput.ReadToEnd(); player.WaitForExit();
            Assert.DoesNotContain("Yard/grass", output);
            Assert.Contains("Exception: Gait stopped animating: model=1", output);
        }
    }
}
