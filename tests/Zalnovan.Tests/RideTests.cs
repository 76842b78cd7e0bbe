/*
 * Riding tests: Lesson opens the nth "Jet  →" button, and Play.Ride steers towards the current
 * gate by keys in the gait that gate asks for. The tests then check the penalties, HUD text, skill
 * gains, pausing and the camera.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Zalnovan.Tests
{
    public class RideTests
    {
        static HorseGame Lesson(int discipline)
        {
            var game = Play.Start();
            // The index of the button, 0 to 2, is the discipline the lesson rides, and Ride reads
            // the same value from game.discipline.
            Play.Click("Trénink"); Play.Click("Jet  →", discipline);
            Assert.Equal(Page.Riding, game.page);
            return game;
        }

        [Fact]
        public void DressageGatesWantTheirGaitAndTheLastAHalt()
        {
            var game = Lesson(0);
            Assert.Equal(6, game.world.gates.Count);
            Assert.True(Play.Shows("Požadovaný chod: Krok"));
            Play.Ride(game, gates: 1);
            Assert.Equal(0, game.penalties);
            Assert.True(Play.Shows("2 / 6   ·   Pracovní klus"));
            var label = game.world.gates[1].root.transform.Find("2");
            // A dot product above .99 keeps the label within about 8° of facing straight away from
            // the camera.
            Assert.True(Vector3.Dot(label.forward, (label.position - Camera.main.transform.position).normalized) > .99f);
            // Alpha1 is the key Ride uses for "Krok"; riding on to the next gate in it while
            // "Pracovní klus" is wanted costs 6 penalties.
            Play.Press(KeyCode.Alpha1);
            Play.Until(() => game.gateIndex == 2, 40);
            Assert.Equal(6, game.penalties);
            Play.Ride(game);
            Assert.Equal(Page.Results, game.page);
            Assert.Equal(6, game.penalties);
            // The remaining gates, ridden correctly and halted at the last, add nothing to the 6
            // and leave the horse below .3 speed.
            Assert.True(game.horse.speed < .3f);
        }

        [Fact]
        public void JumpsCrossedInTheAirAreCleanAndTooLowCostPenalties()
        {
            var game = Lesson(1);
            Play.Ride(game, gates: 1);
            Assert.Equal(0, game.penalties);
            // In discipline 1, riding two gates without taking off adds 20 in all; in discipline
            // 2, one such gate adds 4 and tilts every "Barevná bariéra" more than 11°.
            Play.Ride(game, jump: false, gates: 2);
            Assert.Equal(20, game.penalties);
            game = Lesson(2);
            Play.Ride(game, jump: false, gates: 1);
            Assert.Equal(4, game.penalties);
            Assert.All(game.world.gates[0].root.GetComponentsInChildren<Transform>().Where(t => t.name == "Barevná bariéra"), bar => Assert.True(Quaternion.Angle(bar.localRotation, Quaternion.identity) > 11));
        }

        [Fact]
        public void RPutsTheHorseBeforeTheGateForAPenalty()
        {
            var game = Lesson(1);
            Play.Press(KeyCode.R);
            Assert.Equal(20, game.penalties);
            var gate = game.world.gates[0];
            // Only the horizontal distance counts, and with precision 1 both sides are rounded to
            // one decimal, so the distance must lie between 8.95 and 9.05.
            Assert.Equal(9, Vector3.Distance(gate.position - new Vector3(0, gate.position.y, 0), game.horse.transform.position - new Vector3(0, game.horse.transform.position.y, 0)), 1);
        }

        [Fact]
        public void EscPausesAndContinueResumes()
        {
            var game = Lesson(0);
            Play.Press(KeyCode.Escape);
            Assert.True(game.paused);
            Assert.Equal(0, Time.timeScale);
            float elapsed = game.elapsed;
            // While paused, holding W for a second changes neither the elapsed time nor the speed.
            Play.Hold(KeyCode.W); Play.Wait(1);
            Assert.Equal(elapsed, game.elapsed);
            Assert.Equal(0, game.horse.speed);
            Play.Release(KeyCode.W);
            Play.Click("Pokračovat v jízdě");
            Assert.False(game.paused);
            Play.Wait(1);
            Assert.True(game.elapsed > elapsed);
            // Losing focus pauses as well; quitting from the pause restores timeScale 1.
            Engine.Focus(false); Engine.Frame();
            Assert.True(game.paused);
            Play.Click("Ukončit jízdu a vrátit se");
            Assert.Equal(Page.Home, game.page);
            Assert.Equal(1, Time.timeScale);
        }

        [Fact]
        public void FinishingALessonAddsSkillAndTimeOverTheIdealCosts()
        {
            var game = Lesson(2);
            Play.Ride(game);
            Assert.Equal(Page.Results, game.page);
            Assert.Equal(35, game.profile.jumping);
            Assert.True(Play.Shows("Výborný trénink!"));
            Play.Click("Ještě jeden trénink");
            // Set after the restart, so this ride is already 60 s over the ideal time; at .4 per
            // second that alone costs 24.
            game.elapsed = game.IdealTime + 60;
            Play.Ride(game);
            float cost = game.penalties + (game.elapsed - game.IdealTime) * 0.4f;
            Assert.True(cost > 24);
            Assert.True(Play.Shows("Každá jízda tě posouvá"));
            Assert.True(Play.Shows(cost.ToString("0.0") + " trestných bodů"));
            // The gain is 35 minus floor(cost × .15); a cost of 24.5, for example, gives 3.675,
            // floors to 3 and adds 32.
            Assert.Equal(35 + 35 - Mathf.FloorToInt(cost * 0.15f), game.profile.jumping);
            Play.Click("Zpět na statek  →");
            Assert.Equal(Page.Home, game.page);
        }

        [Fact]
        public void AnEventRunsItsThreePhasesOnceTrained()
        {
            var game = Play.Start();
            Play.Click("Závody");
            Play.Click("Zamčeno");
            Assert.Equal(Page.Events, game.page);
            // A frame is needed after setting the skills so that "Start  →" has been drawn before
            // Play.Click looks it up.
            game.profile.dressage = game.profile.cross = game.profile.jumping = 20;
            Engine.Frame();
            Play.Click("Start  →");
            Assert.True(game.competition);
            Play.Ride(game);
            Play.Click("Pokračovat: Cross country  →");
            Play.Ride(game);
            Play.Click("Pokračovat: Parkur  →");
            Play.Ride(game);
            Assert.True(Play.Shows("Vítězství patří vám!"));
            Assert.Equal(1, game.profile.wins);
            Assert.Equal(1, game.profile.medals);
            Assert.Equal(2, game.profile.UnlockedEquipment);
            Assert.Equal(30, game.profile.dressage);
            Play.Click("Zpět na statek  →");
            Assert.Equal(Page.Home, game.page);
            // Returning home must not count the win a second time.
            Assert.Equal(1, game.profile.wins);
        }

        [Fact]
        public void TheCameraFollowsOrbitsAndZooms()
        {
            var game = Lesson(0);
            Play.Wait(2);
            var cam = Camera.main.transform;
            float far = Vector3.Distance(cam.position, game.horse.transform.position);
            // Scrolling should bring the camera more than 1 unit nearer; a right-button drag from
            // x 800 to 990 in 20 frames should swing its horizontal offset by over 30°.
            Input.Scroll(5); Play.Wait(2);
            Assert.True(Vector3.Distance(cam.position, game.horse.transform.position) < far - 1);
            Vector3 before = cam.position - game.horse.transform.position;
            Input.MoveMouse(800, 450); Play.Hold(KeyCode.Mouse1);
            for (int x = 800; x < 1000; x += 10) { Input.MoveMouse(x, 450); Engine.Frame(); }
            Play.Release(KeyCode.Mouse1); Play.Wait(2);
            Vector3 after = cam.position - game.horse.transform.position;
            Assert.True(Quaternion.Angle(Quaternion.LookRotation(new Vector3(before.x, 0, before.z)), Quaternion.LookRotation(new Vector3(after.x, 0, after.z))) > 30);
        }
    }
}
