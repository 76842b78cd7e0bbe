// Stand-in for the Unity player: starts the game as Unity does (its [RuntimeInitializeOnLoadMethod] methods),
// then plays frames of 1/60 s from commands read one a line until the input ends, and quits the game.
// Application.dataPath (the repo's src/Assets) and persistentDataPath are found by the stand-in engine.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

Engine.Boot(typeof(Zalnovan.HorseGame).Assembly);
Engine.Frame();
string line;
while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
{
    string[] words = line.Trim().Split(' ', 2);
    string arg = words.Length > 1 ? words[1] : "";
    float[] n = arg.Split(' ').Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0).ToArray();
    KeyCode Key() => Enum.TryParse(arg, true, out KeyCode key) ? key : KeyCode.None;
    switch (words[0])
    {
        case "wait": for (int i = 0; i < Math.Round(n[0] * 60) && !Engine.quitRequested; i++) Engine.Frame(); break;
        case "mouse": Input.MoveMouse(n[0], n[1]); Engine.Frame(); break;
        case "click": Input.MoveMouse(n[0], n[1]); Input.SetKey(KeyCode.Mouse0, true); Engine.Frame(); Input.SetKey(KeyCode.Mouse0, false); Engine.Frame(); break;
        case "down": Input.SetKey(Key(), true); Engine.Frame(); break;
        case "up": Input.SetKey(Key(), false); Engine.Frame(); break;
        case "press": Input.SetKey(Key(), true); Engine.Frame(); Input.SetKey(Key(), false); Engine.Frame(); break;
        case "scroll": Input.Scroll(n[0]); Engine.Frame(); break;
        case "type": Input.Type(arg.Replace("\\b", "\b")); Engine.Frame(); break;
        case "focus": Engine.Focus(arg == "on"); Engine.Frame(); break;
        case "screen": foreach (var d in GUI.drawn) Console.WriteLine(d); break;
        case "": break;
        default: Console.WriteLine("Commands: wait S, mouse X Y, click X Y, down KEY, up KEY, press KEY, scroll N, type TEXT, focus off|on, screen"); break;
    }
}
Engine.Quit();
