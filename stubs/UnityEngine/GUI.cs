// Stand-in for Unity's immediate-mode GUI: controls answer clicks and typing as in Unity; what each pass draws is kept for the host to print.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RectOffset { public int left, right, top, bottom; public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; } }
    public class GUIStyleState { public Color textColor; public Texture2D background; }
    public class GUIStyle
    {
        public Font font;
        public int fontSize;
        public bool wordWrap, richText;
        public TextAnchor alignment;
        public RectOffset padding = new RectOffset(0, 0, 0, 0);
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            font = other.font; fontSize = other.fontSize; wordWrap = other.wordWrap; richText = other.richText; alignment = other.alignment; padding = other.padding;
            normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active); focused = Copy(other.focused);
        }
        static GUIStyleState Copy(GUIStyleState s) => new GUIStyleState { textColor = s.textColor, background = s.background };
    }

    public class Event
    {
        public static Event current { get; } = new Event();
        // The mouse in GUI coordinates: top left origin, through GUI.matrix and the open scroll views.
        public Vector2 mousePosition => GUI.ToLocal(GUI.Mouse);
    }

    public static class GUI
    {
        public struct Drawn { public string text; public Rect rect; public bool button; public override string ToString() => (button ? "[" + text + "]" : text).Replace("\n", " / ") + " " + rect; }
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static Color color = Color.white, backgroundColor = Color.white;
        public static bool enabled = true;
        // What the last frame drew, in screen coordinates.
        public static List<Drawn> drawn = new List<Drawn>();
        static readonly Stack<(Rect clip, Vector2 offset)> views = new Stack<(Rect, Vector2)>();
        static bool click, used;
        static Rect? focus;
        internal static void BeginFrame() { drawn = new List<Drawn>(); click = Input.GetMouseButtonDown(0); used = false; }
        internal static void BeginPass() { matrix = Matrix4x4.identity; color = backgroundColor = Color.white; enabled = true; views.Clear(); }
        internal static void Clear() { focus = null; drawn = new List<Drawn>(); }
        // The mouse on the screen, top left origin.
        internal static Vector2 Mouse => new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        static Vector2 Offset => views.Count > 0 ? views.Peek().offset : new Vector2(0, 0);
        static Rect ToScreen(Rect r)
        {
            Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.x + Offset.x, r.y + Offset.y, 0)), b = matrix.MultiplyPoint3x4(new Vector3(r.xMax + Offset.x, r.yMax + Offset.y, 0));
            return new Rect(a.x, a.y, b.x - a.x, b.y - a.y);
        }
        internal static Vector2 ToLocal(Vector2 screen) { Vector3 p = matrix.inverse.MultiplyPoint3x4(new Vector3(screen.x, screen.y, 0)); return new Vector2(p.x, p.y) - Offset; }
        // A click not yet used inside this rect (and inside the open scroll view).
        static bool Hit(Rect r)
        {
            if (!click || used || !enabled) return false;
            if (views.Count > 0 && !views.Peek().clip.Contains(Mouse) || !ToScreen(r).Contains(Mouse)) return false;
            return used = true;
        }
        static void Record(string text, Rect r, bool button)
        {
            Rect s = ToScreen(r);
            if (views.Count == 0 || s.yMax > views.Peek().clip.y && s.y < views.Peek().clip.yMax) drawn.Add(new Drawn { text = text, rect = s, button = button });
        }
        public static void Label(Rect r, string text, GUIStyle style) => Record(text, r, false);
        public static void DrawTexture(Rect r, Texture image) { }
        /// <summary>
        /// True on the very frame the mouse goes down over the button; Unity's Button answers when
        /// the mouse is released over it.
        /// </summary>
        public static bool Button(Rect r, string text, GUIStyle style) { Record(text, r, true); return Hit(r); }
        // Focused by a click; takes typed text, '\b' a backspace, up to maxLength.
        public static string TextField(Rect r, string text, int maxLength, GUIStyle style)
        {
            Rect key = ToScreen(r);
            if (click && !used && enabled) { if (Hit(r)) focus = key; else if (focus.Equals(key)) focus = null; }
            if (focus.Equals(key))
            {
                foreach (char ch in Input.typed) { if (ch == '\b') { if (text.Length > 0) text = text.Substring(0, text.Length - 1); } else if (text.Length < maxLength) text += ch; }
                Input.typed = "";
            }
            Record(text, r, false); return text;
        }
        public static float HorizontalSlider(Rect r, float value, float min, float max)
        {
            // Only the press sets the value, to the click point; Unity also follows the mouse
            // while the handle is dragged.
            if (Hit(r)) { Rect s = ToScreen(r); value = min + Mathf.Clamp01((Input.mousePosition.x - s.x) / s.width) * (max - min); }
            Record("slider " + value.ToString("0.00"), r, false); return value;
        }
        // The wheel scrolls the view under the mouse.
        public static Vector2 BeginScrollView(Rect position, Vector2 scroll, Rect view)
        {
            Rect clip = ToScreen(position);
            if (Input.mouseScrollDelta.y != 0 && clip.Contains(Mouse)) scroll.y = Mathf.Clamp(scroll.y - Input.mouseScrollDelta.y * 20, 0, Mathf.Max(0, view.height - position.height));
            views.Push((clip, Offset + new Vector2(position.x - scroll.x, position.y - scroll.y)));
            return scroll;
        }
        public static void EndScrollView() => views.Pop();
    }
}
