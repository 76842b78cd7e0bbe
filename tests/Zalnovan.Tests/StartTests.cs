/*
 * Checks the state right after start: the world parts, an empty course, horse parts, the camera
 * and the home page. It also checks a profile saved before quitting and loaded again from the same
 * folder, and how Load handles out-of-range or unreadable saved values.
 */
using UnityEngine;
using Xunit;

namespace Zalnovan.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartBuildsTheWorldTheHorseAndTheHomePage()
        {
            var game = Play.Start();
            var world = game.world.transform;
            Assert.NotNull(world.Find("Louky").GetComponent<MeshCollider>());
            Assert.NotNull(world.Find("Dvůr"));
            Assert.NotNull(world.Find("Dub"));
            Assert.Equal("Aktuální trať", game.world.courseRoot.name);
            Assert.Equal(0, game.world.courseRoot.childCount);
            Assert.Empty(game.world.gates);
            Assert.NotNull(game.horse.visual.transform.Find("Jezdecká výstroj"));
            Assert.NotNull(game.horse.visual.transform.Find("Jezdkyně"));
            Assert.Equal("Main Camera", Camera.main.name);
            Assert.Equal(Page.Home, game.page);
            Assert.True(Play.Shows("Tvůj kůň.\nVaše cesta."));
            Assert.True(Play.Shows("Amálka"));
        }

        [Fact]
        public void ProgressIsLoadedBackAtTheNextStart()
        {
            var game = Play.Start();
            string home = Application.persistentDataPath;
            Play.Click("Můj kůň");
            Play.Click(Play.Drawn("Amálka").rect.center.x, Play.Drawn("Amálka").rect.center.y);
            // Six backspaces clear "Amálka" before the new name is typed; Quit then lets the next
            // Start with the same folder load it.
            Input.Type("\b\b\b\b\b\bBělka"); Engine.Frame();
            Engine.Quit();
            game = Play.Start(home);
            Assert.Equal("Bělka", game.profile.horseName);
            Assert.True(Play.Shows("Bělka"));
        }

        [Fact]
        public void LoadRepairsBadValues()
        {
            Play.Start();
            // Each bad value has an expected result: a blank horse name gives "Amálka", 30
            // characters are cut to 24, coat 9 becomes 4, energy 150 becomes 100, saddle 3 becomes
            // 0 and wins -2 becomes 0.
            PlayerPrefs.SetString("Zalnovan.Profile.v1", "{\"horseName\":\" \",\"riderName\":\"" + new string('x', 30) + "\",\"coat\":9,\"energy\":150,\"saddle\":3,\"wins\":-2}");
            var p = RiderProfile.Load();
            Assert.Equal("Amálka", p.horseName);
            Assert.Equal(24, p.riderName.Length);
            Assert.Equal(4, p.coat);
            Assert.Equal(100, p.energy);
            Assert.Equal(0, p.saddle);
            Assert.Equal(0, p.wins);
            PlayerPrefs.SetString("Zalnovan.Profile.v1", "{broken");
            // JSON that cannot be parsed gives the default profile.
            Assert.Equal("Anna", RiderProfile.Load().riderName);
        }
    }
}
