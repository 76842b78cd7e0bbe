/*
 * UI tests that each begin a fresh game through Play.Start, which resets the engine and gives it
 * its own save folder, then drive it only by clicking labels looked up by their drawn text and by
 * pressing keys. Each test checks what the input changed: the current page, profile fields, the
 * JSON saved under "Zalnovan.Profile.v1", materials, tack parts or files on disk. Play.Drawn reads
 * the GUI list of the last frame, so a label can be clicked only after a frame has drawn it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Zalnovan.Tests
{
    public class PagesTests
    {
        [Fact]
        public void HeaderOpensPagesAndEscReturnsHome()
        {
            var game = Play.Start();
            Play.Click("Trénink");
            Assert.Equal(Page.Training, game.page);
            Play.Click("Nastavení");
            Assert.Equal(Page.Settings, game.page);
            Play.Press(KeyCode.Escape);
            Assert.Equal(Page.Home, game.page);
            // The title label "Zalnovan" leads back to Home even from the "Závody" page.
            Play.Click("Závody"); Play.Click("Zalnovan");
            Assert.Equal(Page.Home, game.page);
        }

        [Fact]
        public void AnotherCoatRecoloursTheHorseAndIsSaved()
        {
            var game = Play.Start();
            // The body renderer that the real horse art carries.
            var body = game.horse.visual.AddComponent<MeshRenderer>(); body.sharedMaterial = new Material(Shader.Find("Standard")) { name = "Body" };
            Play.Click("Můj kůň");
            // The second "›" on this page steps the coat from 0 to 1, which renames the body
            // material to "Srst" and gives it a generated texture.
            Play.Click("›", 1);
            Assert.Equal(1, game.profile.coat);
            Assert.True(Play.Shows("Tmavý hnědák"));
            Assert.Equal("Srst", body.sharedMaterial.name);
            Color pixel = ((Texture2D)body.sharedMaterial.mainTexture).GetPixels()[0];
            // The first texel should be .345 red and .1725 blue, that is .3 and .15 times 1.15,
            // compared to three decimal places.
            Assert.Equal(.3f * 1.15f, pixel.r, 3);
            Assert.Equal(.15f * 1.15f, pixel.b, 3);
            Assert.Contains("\"coat\":1", PlayerPrefs.GetString("Zalnovan.Profile.v1"));
            // After a click on the fourth "›", exactly nine transforms named "Bobík" are expected
            // under the tack.
            Play.Click("›", 3);
            Assert.Equal(9, game.horse.tack.GetComponentsInChildren<Transform>().Count(t => t.name == "Bobík"));
        }

        [Fact]
        public void EquipmentNotYetUnlockedCannotBeChosen()
        {
            var game = Play.Start();
            Play.Click("Jezdkyně"); Play.Click("Výstroj koně");
            // With no wins the first "›" leaves the saddle at 0; after one win the same click
            // picks saddle 1 and rebuilds the tack, so the old tack reads false.
            Play.Click("›", 0);
            Assert.Equal(0, game.profile.saddle);
            game.profile.wins = 1; Engine.Frame();
            var before = game.horse.tack;
            Play.Click("›", 0);
            Assert.Equal(1, game.profile.saddle);
            Assert.False(before);
        }

        [Fact]
        public void ModelsAreChosenOrOpenTheirSource()
        {
            var game = Play.Start();
            Play.Click("Můj kůň"); Play.Click("Modely koní  →");
            var old = game.horse.visual;
            Play.Click("Vybrat");
            Assert.Equal(0, game.horse.modelIndex);
            Assert.False(old);
            Assert.Contains("\"model\":0", PlayerPrefs.GetString("Zalnovan.Profile.v1"));
            // The URL only reaches standard output here, so output is captured and always restored
            // in finally, even if the click throws.
            var output = new StringWriter(); var console = Console.Out; Console.SetOut(output);
            try { Play.Click("Zdroj ↗"); } finally { Console.SetOut(console); }
            // The first "Zdroj ↗" button is expected to open ModelLinks[2], and opening it leaves
            // the chosen model at 0.
            Assert.Contains("OpenURL " + Catalog.ModelLinks[2], output.ToString());
            Assert.Equal(0, game.horse.modelIndex);
        }

        [Fact]
        public void HayAndRestRestoreEnergy()
        {
            var game = Play.Start();
            Play.Click("Stáj");
            game.profile.energy = 20;
            Play.Click("Seno a voda");
            // Starting from 20, "Seno a voda" adds 35 to reach 55, and "Odpočinek" then fills
            // energy to 100.
            Assert.Equal(55, game.profile.energy);
            Play.Click("Odpočinek");
            Assert.Equal(100, game.profile.energy);
        }

        [Fact]
        public void SettingsSetVolumeGraphicsAndGuideRings()
        {
            var game = Play.Start();
            Play.Click("Nastavení");
            // The slider is labelled with its value, 0.45 at start; a click at 80% of its width
            // sets the volume to .8, and the AudioSource then gets .8 × .19 = .152.
            var slider = Play.Drawn("slider 0.45").rect;
            Play.Click(slider.x + slider.width * .8f, slider.center.y);
            Assert.Equal(.8f, game.profile.volume, 2);
            Assert.Equal(.8f * .19f, game.GetComponent<AudioSource>().volume, 3);
            Play.Click("Grafika: vyšší");
            Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
            Play.Click("Vodicí kruhy: zapnuté");
            Assert.False(game.profile.guide);
            Play.Click("Trénink"); Play.Click("Jet  →");
            // With the guide off, no gate ring is enabled and no "1  ·  " gate label is drawn.
            Assert.All(game.world.gates, g => Assert.False(g.ring.enabled));
            Assert.False(Play.Shows("1  ·  "));
        }

        [Fact]
        public void F12SavesAPictureAndF11HidesTheInterface()
        {
            Play.Start();
            Play.Press(KeyCode.F12);
            // Each test has its own new save folder, so exactly one zalnovan-*.png must appear
            // after F12.
            Assert.Single(Directory.GetFiles(Application.persistentDataPath, "zalnovan-*.png"));
            Play.Press(KeyCode.F11);
            Assert.Empty(GUI.drawn);
            Play.Press(KeyCode.F11);
            Assert.True(Play.Shows("Zalnovan"));
        }
    }
}
