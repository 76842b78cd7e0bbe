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
            // The engine is static, so each test resets it and gets a new Guid save folder.
            Engine.Reset(); Application.persistentDataPath = home ?? Path.Combine(Path.GetTempPath(), "zalnovan-" + Guid.NewGuid());
            Engine.Boot(typeof(HorseGame).Assembly); Engine.Frame();
            return HorseGame.Instance;
        }
        /// <summary>
        /// Sixty frames a second: 2.5 seconds gives 150 frames.
        /// </summary>
        public static void Wait(float seconds) { for (int i = 0; i < Math.Round(seconds * 60); i++) Engine.Frame(); }
        /// <summary>
        /// Stops as soon as done holds, at most seconds × 60 frames.
        /// </summary>
        public static void Until(Func<bool> done, float seconds) { for (int i = 0; i < seconds * 60 && !done(); i++) Engine.Frame(); }
        public static void Hold(KeyCode key) { Input.SetKey(key, true); Engine.Frame(); }
        public static void Release(KeyCode key) { Input.SetKey(key, false); Engine.Frame(); }
        /// <summary>
        /// Down and up fall in separate frames so the game sees both.
        /// </summary>
        public static void Press(KeyCode key) { Hold(key); Release(key); }
        public static void Click(float x, float y) { Input.MoveMouse(x, y); Press(KeyCode.Mouse0); }
        /// <summary>
        /// ElementAt throws when fewer than nth + 1 items match, failing the test.
        /// </summary>
        public static GUI.Drawn Drawn(string text, int nth = 0) => GUI.drawn.Where(d => d.text == text).ElementAt(nth);
        public static void Click(string text, int nth = 0) { var r = Drawn(text, nth).rect; Click(r.center.x, r.center.y); }
        public static bool Shows(string text) => GUI.drawn.Any(d => d.text.Contains(text));
        // Rides the phase by keys as a player would: towards the current gate, in the gait it wants, halting at the last
        // dressage gate, taking off at the HUD's prompt when jump is set; stops after the given number of gates.
        public static void Ride(HorseGame game, bool jump = true, int gates = 99)
        {
            int first = game.gateIndex;
            // At most 150 seconds of frames, or until the page changes or enough gates pass.
            for (int frame = 0; frame < 60 * 150 && game.page == Page.Riding && game.gateIndex - first < gates; frame++)
            {
                var gate = game.world.gates[game.gateIndex]; Vector3 to = gate.position - game.horse.transform.position;
                // Wraps the difference to -180..180: target 10°, yaw 350° gives (−340 + 540) % 360
                // − 180 = 20, a right turn.
                float turn = (((float)System.Math.Atan2(to.x, to.z) * Mathf.Rad2Deg - game.horse.yaw) % 360 + 540) % 360 - 180;
                // A 3° dead zone keeps it from swerving both ways.
                Input.SetKey(KeyCode.D, turn > 3); Input.SetKey(KeyCode.A, turn < -3);
                string gait = game.discipline == 0 ? gate.gait : "Cval";
                // Any gait other than the three is stopped with X, only within 3.5 units of the
                // gate.
                var key = gait == "Krok" ? KeyCode.Alpha1 : gait == "Klus" ? KeyCode.Alpha2 : gait == "Cval" ? KeyCode.Alpha3 : new Vector2(to.x, to.z).magnitude < 3.5f ? KeyCode.X : KeyCode.None;
                // The gait key is pressed only while the gait is wrong, and released every frame.
                if (game.horse.Gait != gait) Input.SetKey(key, true);
                if (jump && Shows("MEZERNÍK  ·  ODRAZ TEĎ")) Input.SetKey(KeyCode.Space, true);
                Engine.Frame(); Input.SetKey(key, false); Input.SetKey(KeyCode.Space, false);
            }
            Input.SetKey(KeyCode.A, false); Input.SetKey(KeyCode.D, false);
        }
    }
}
