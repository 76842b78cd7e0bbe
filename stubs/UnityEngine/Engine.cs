// Stand-in for Unity's player loop, time, input, application, files (Resources, PlayerPrefs, JsonUtility) and logging.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    // What the host calls: it starts the game as Unity does and plays it frame by frame.
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        public static bool quitRequested;
        // Runs the [RuntimeInitializeOnLoadMethod] methods, before-scene ones first.
        public static void Boot(Assembly game)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var methods = game.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>())).Where(x => x.a != null).OrderBy(x => x.a.loadType == RuntimeInitializeLoadType.BeforeSceneLoad ? 0 : 1);
            foreach (var (m, _) in methods) m.Invoke(null, null);
        }
        // One frame of 1/60 s: Start, Update, coroutines, LateUpdate, OnGUI.
        public static void Frame()
        {
            // Each frame advances exactly 1/60 s, however long it really took and whatever
            // targetFrameRate holds; Unity measures the real frame time.
            Time.unscaledDeltaTime = 1f / 60; Time.unscaledTime += Time.unscaledDeltaTime; Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale; Time.time += Time.deltaTime;
            foreach (var b in Live()) if (!b.started) { b.started = true; b.Call("Start"); }
            foreach (var b in Live()) b.Call("Update");
            foreach (var b in Live()) b.RunCoroutines();
            foreach (var b in Live()) b.Call("LateUpdate");
            GUI.BeginFrame();
            foreach (var b in Live()) { GUI.BeginPass(); b.Call("OnGUI"); }
            Input.EndFrame();
        }
        static IEnumerable<MonoBehaviour> Live() => behaviours.ToArray().Where(b => b.isActiveAndEnabled);
        public static void Focus(bool focus) { foreach (var b in behaviours.ToArray()) b.Call("OnApplicationFocus", focus); }
        public static void Quit() { foreach (var b in behaviours.ToArray()) b.Call("OnApplicationQuit"); PlayerPrefs.Save(); }
        // Forgets the scene and all engine state, as a new start of the player would.
        public static void Reset()
        {
            behaviours.Clear(); Physics.colliders.Clear(); Camera.cameras.Clear(); quitRequested = false;
            Time.time = Time.unscaledTime = 0; Time.timeScale = 1; Input.Clear(); GUI.Clear(); PlayerPrefs.data = null;
        }
    }

    public static class Time
    {
        public static float time, deltaTime, unscaledTime, unscaledDeltaTime, timeScale = 1;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is always 1600 by 900 here; Unity reports the size of the actual window.
        /// </summary>
        public static int width => 1600;
        public static int height => 900;
    }

    public static class Application
    {
        public static int targetFrameRate;
        // src/Assets of the repository the program was built in.
        public static string dataPath = FindAssets(AppContext.BaseDirectory) ?? FindAssets(Directory.GetCurrentDirectory());
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Zalnovan");
        static string FindAssets(string from)
        {
            for (var d = new DirectoryInfo(from); d != null; d = d.Parent) if (Directory.Exists(Path.Combine(d.FullName, "src", "Assets", "Scripts"))) return Path.Combine(d.FullName, "src", "Assets");
            return null;
        }
        /// <summary>
        /// The URL is only printed; Unity opens it with the system's handler, such as a browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
        /// <summary>
        /// Only a flag is set for the host to read; Unity closes the player.
        /// </summary>
        public static void Quit() => Engine.quitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Only the type name and message are printed, without the stack trace Unity logs.
        /// </summary>
        public static void LogException(Exception e) => Console.WriteLine(e.GetType().Name + ": " + e.Message);
    }

    public enum KeyCode { None = 0, Space = 32, Alpha1 = 49, Alpha2, Alpha3, Alpha4, A = 97, D = 100, R = 114, S = 115, W = 119, X = 120, Escape = 27, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F11 = 292, F12, Mouse0 = 323, Mouse1 }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static Vector3 lastMouse;
        public static Vector3 mousePosition;
        public static Vector2 mouseScrollDelta;
        internal static string typed = "";
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        internal static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        /// <summary>
        /// Only Horizontal is read, from A/D and the arrows; any other name, Vertical too, gives 0,
        /// where Unity reads the Input Manager's axes and throws on an unknown name.
        /// </summary>
        public static float GetAxisRaw(string axis) => axis == "Horizontal" ? (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1 : 0) : 0;
        public static float GetAxis(string axis) => axis == "Mouse X" ? (mousePosition.x - lastMouse.x) * .1f : GetAxisRaw(axis);
        // Host side: hold or release a key, move the mouse (GUI coordinates, origin top left), turn the wheel, type text.
        public static void SetKey(KeyCode key, bool pressed) { if (pressed && held.Add(key)) down.Add(key); if (!pressed) held.Remove(key); }
        public static void MoveMouse(float x, float y) => mousePosition = new Vector3(x, Screen.height - y, 0);
        public static void Scroll(float amount) => mouseScrollDelta = new Vector2(0, amount);
        public static void Type(string text) => typed += text;
        internal static void EndFrame() { down.Clear(); mouseScrollDelta = new Vector2(0, 0); lastMouse = mousePosition; typed = ""; }
        internal static void Clear() { held.Clear(); EndFrame(); }
    }

    // Kept as JSON in a file under persistentDataPath.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> data;
        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");
        static Dictionary<string, string> Data => data ??= File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => Data[key] = value;
        public static void Save() { if (data == null) return; File.WriteAllText(FilePath, JsonConvert.SerializeObject(data)); }
    }

    // Unity's rules: public and [SerializeField] fields, no properties, no [NonSerialized].
    public static class JsonUtility
    {
        class UnityFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type) => type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization) { var p = base.CreateProperty(member, memberSerialization); p.Readable = p.Writable = true; return p; }
        }
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new UnityFields() };
        public static string ToJson(object o) => JsonConvert.SerializeObject(o, settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
    }

    // Assets under Application.dataPath/Resources, found by path with any extension.
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).Name + ":" + path;
            if (!cache.TryGetValue(key, out var asset)) cache[key] = asset = Read(typeof(T), path);
            return asset as T;
        }
        /// <summary>
        /// Gives at most the one asset at exactly this path; Unity's LoadAll gives every asset in
        /// the folder or file at the path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object { var a = Load<T>(path); return a ? new[] { a } : new T[0]; }
        /// <summary>
        /// Only a Font comes back, holding just the name, and any other type gives null; Unity
        /// loads built-in resources of other types too.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object => typeof(T) == typeof(Font) ? (T)(Object)new Font { name = path } : null;
        static Object Read(Type type, string path)
        {
            string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path)), name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            foreach (var file in Directory.GetFiles(dir, name + ".*"))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (type == typeof(GameObject) && ext == ".prefab") return Prefab(File.ReadAllText(file));
                if (type == typeof(Texture2D) && ext == ".png") return Texture2D.FromPng(File.ReadAllBytes(file), name);
                if (type == typeof(Shader) && ext == ".shader") { var m = Regex.Match(File.ReadAllText(file), "Shader\\s+\"([^\"]+)\""); return new Shader { name = m.Success ? m.Groups[1].Value : name }; }
                if (type == typeof(Font) && (ext == ".ttf" || ext == ".otf")) return new Font { name = name };
            }
            return null;
        }
        // A prefab's GameObject and Transform entries: names, parents, local poses.
        static GameObject Prefab(string yaml)
        {
            var objects = new Dictionary<string, GameObject>(); var transforms = new Dictionary<string, (string go, string father, Vector3 pos, Quaternion rot, Vector3 scale)>();
            static Vector3 V(Match m) => new Vector3(F(m, "x"), F(m, "y"), F(m, "z"));
            static float F(Match m, string axis) { var g = Regex.Match(m.Value, axis + ":\\s*(-?[0-9.eE+-]+)"); return g.Success ? float.Parse(g.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) : 0; }
            foreach (var doc in yaml.Split("--- !u!").Skip(1))
            {
                var head = Regex.Match(doc, "^(\\d+) &(\\d+)"); if (!head.Success) continue;
                string Field(string f) { var m = Regex.Match(doc, "\\n\\s*" + f + ":\\s*(.*)"); return m.Success ? m.Groups[1].Value.Trim() : ""; }
                string Id(string f) => Regex.Match(Field(f), "fileID:\\s*(-?\\d+)").Groups[1].Value;
                if (head.Groups[1].Value == "1") objects[head.Groups[2].Value] = new GameObject(Field("m_Name")) { layer = int.TryParse(Field("m_Layer"), out int l) ? l : 0 };
                if (head.Groups[1].Value == "4")
                {
                    var pos = Regex.Match(doc, "m_LocalPosition:.*"); var rot = Regex.Match(doc, "m_LocalRotation:.*"); var scale = Regex.Match(doc, "m_LocalScale:.*");
                    transforms[head.Groups[2].Value] = (Id("m_GameObject"), Id("m_Father"), V(pos), new Quaternion(F(rot, "x"), F(rot, "y"), F(rot, "z"), rot.Success ? F(rot, "w") : 1), scale.Success ? V(scale) : Vector3.one);
                }
            }
            // Components other than Transform are not read, so the prefab comes back without the
            // renderers, colliders or scripts Unity would load with it.
            GameObject root = null;
            foreach (var t in transforms.Values)
            {
                var go = objects[t.go].transform; go.localPosition = t.pos; go.localRotation = t.rot; go.localScale = t.scale;
                if (transforms.TryGetValue(t.father, out var f)) go.SetParent(objects[f.go].transform, false); else root = objects[t.go];
            }
            return root;
        }
    }

    public static class ScreenCapture
    {
        // Nothing is rendered: the picture is blank.
        public static void CaptureScreenshot(string path) => File.WriteAllBytes(path, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
    }
}
