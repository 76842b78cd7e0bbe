using System;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Zalnovan.Tests
{
    // Starts the game as the host does, with its own save folder, and plays it by input.
    static class Play
    {
        public static HorseGame Start(string home = null)
        {
            Engine.Reset(); Application.persistentDataPath = home ?? Directory.CreateTempSubdirectory("zalnovan").FullName;
            Engine.Boot(typeof(HorseGame).Assembly); Engine.Frame();
            return HorseGame.Instance;
        }
        public static void Wait(float seconds) { for (int i = 0; i < Math.Round(seconds * 60); i++) Engine.Frame(); }
        public static void Until(Func<bool> done, float seconds) { for (int i = 0; i < seconds * 60 && !done(); i++) Engine.Frame(); }
        public static void Hold(KeyCode key) { Input.SetKey(key, true); Engine.Frame(); }
        public static void Release(KeyCode key) { Input.SetKey(key, false); Engine.Frame(); }
        public static void Press(KeyCode key) { Hold(key); Release(key); }
        public static void Click(float x, float y) { Input.MoveMouse(x, y); Press(KeyCode.Mouse0); }
        public static GUI.Drawn Drawn(string text, int nth = 0) => GUI.drawn.Where(d => d.text == text).ElementAt(nth);
        public static void Click(string text, int nth = 0) { var r = Drawn(text, nth).rect; Click(r.center.x, r.center.y); }
        public static bool Shows(string text) => GUI.drawn.Any(d => d.text.Contains(text));
    }
}
