// Stands in for the Unity engine: the player loop and scenes (EngineHost, the host's side), Time, Input, Application, Resources, PlayerPrefs (in memory, or in a file the host names).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// Every frame advances time by exactly this amount, unlike Unity, where the frame time is
        /// measured and varies from frame to frame.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static Vector3 mouse;
        internal static string scene = "", nextScene;
        internal static double time;
        static int frame;
        static bool building;
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static List<Coroutine> routines = new List<Coroutine>();
        static List<Tuple<Object, double>> doomed = new List<Tuple<Object, double>>();
        static Dictionary<Tuple<Type, string>, MethodInfo> found = new Dictionary<Tuple<Type, string>, MethodInfo>();

        public static bool QuitRequested { get; private set; }
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static void RegisterResource(string path, Object asset) { resources[path] = asset; }
        public static void SetMouse(Vector3 screen) { mouse = screen; }
        public static void PressKey(KeyCode key) { keys.Add(key); }

        public static GameObject CreatePrefab(string path)
        {
            var g = new GameObject(path.Substring(path.LastIndexOf('/') + 1)) { asset = true };
            resources[path] = g;
            return g;
        }

        public static void Step()
        {
            frame++;
            time += FrameTime;
            Pass(null);
            // FixedUpdate runs exactly once per Step here, while Unity runs it zero or more times
            // per frame to keep a fixed physics rate.
            Pass("FixedUpdate");
            Pass("Update");
            RunRoutines(false);
            Pass("LateUpdate");
            RunRoutines(true);
            var due = doomed.Where(d => time >= d.Item2 - 1e-4).ToList();
            doomed.RemoveAll(due.Contains);
            foreach (var d in due) Kill(d.Item1);
            if (nextScene != null) Load();
            keys.Clear();
        }

        public static void Reset()
        {
            foreach (GameObject g in Scene().Where(g => g.transform.parent == null).ToArray()) Kill(g);
            objects.Clear(); scenes.Clear(); resources.Clear(); routines.Clear(); doomed.Clear(); keys.Clear();
            PlayerPrefs.DeleteAll();
            SystemInfo.deviceUniqueIdentifier = Guid.NewGuid().ToString("N");
            time = 0; frame = 0; scene = ""; nextScene = null; mouse = Vector3.zero; QuitRequested = false;
        }

        internal static IEnumerable<GameObject> Scene() { return objects.Where(g => !g.gone && !g.IsAsset); }
        internal static IEnumerable<GameObject> Active() { return Scene().Where(g => g.activeInHierarchy); }
        static MonoBehaviour[] Behaviours() { return Scene().SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray(); }
        static bool Runs(MonoBehaviour m) { return m.awoken && m.enabled && !m.gone && !m.dying && m.gameObject.Live && m.gameObject.activeInHierarchy; }

        static void Pass(string method)
        {
            foreach (MonoBehaviour m in Behaviours())
            {
                if (!Runs(m)) continue;
                if (!m.started) { m.started = true; Send(m, "Start", null); }
                if (method != null && Runs(m)) Send(m, method, null);
            }
        }

        static void Load()
        {
            string name = nextScene;
            nextScene = null;
            foreach (GameObject g in Scene().Where(g => g.transform.parent == null && !g.keep).ToArray()) Kill(g);
            scene = name;
            building = true;
            try { scenes[name](); }
            finally { building = false; }
            foreach (GameObject g in Scene().ToArray()) Wake(g);
        }

        // Awake, once, for the MonoBehaviours of an object and its children that are active in a scene.
        internal static void Wake(GameObject g)
        {
            if (building || g.gone || !g.activeInHierarchy || g.IsAsset) return;
            foreach (Component c in g.components.ToArray())
                if (c is MonoBehaviour m && !m.awoken && !m.gone) { m.awoken = true; Send(m, "Awake", null); }
            foreach (Transform t in g.transform) Wake(t.gameObject);
        }

        internal static void Quit()
        {
            QuitRequested = true;
            // Play does not stop: Quit only sets QuitRequested and sends OnApplicationQuit at
            // once, while Unity closes the player.
            foreach (MonoBehaviour m in Behaviours()) if (m.awoken) Send(m, "OnApplicationQuit", null);
        }

        internal static void Destroy(Object o, float t)
        {
            if (o == null) return;
            if (t <= 0) o.dying = true;
            doomed.Add(Tuple.Create(o, time + t));
        }

        internal static void Kill(Object o)
        {
            if (o == null) return;
            GameObject g = o as GameObject;
            if (g != null)
            {
                foreach (Transform t in g.transform) Kill(t.gameObject);
                foreach (Component c in g.components.Skip(1).ToArray()) Kill(c);
                g.transform.gone = true;
                g.transform.Link(null);
                objects.Remove(g);
            }
            else if (o is Transform) return;
            else if (o is Component c)
            {
                if (c is MonoBehaviour m && m.awoken) Send(m, "OnDestroy", null);
                c.gameObject.components.Remove(c);
            }
            o.gone = true;
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(e);
            routines.Add(c);
            Advance(c);
            return c;
        }

        // Runs the routine to its next yield and notes what it waits for.
        static void Advance(Coroutine c)
        {
            c.wait = null; c.wake = 0; c.endOfFrame = false; c.frame = frame;
            try
            {
                while (c.stack.Count > 0)
                {
                    IEnumerator top = c.stack.Peek();
                    if (!top.MoveNext()) { c.stack.Pop(); continue; }
                    object y = top.Current;
                    if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
                    if (y is WaitForSeconds w) c.wake = time + w.seconds;
                    else if (y is WaitForEndOfFrame) c.endOfFrame = true;
                    else c.wait = y as Coroutine;
                    return;
                }
            }
            catch (Exception ex) { Console.WriteLine(ex); }
            c.done = true;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.gone || c.owner.dying || !c.owner.gameObject.Live) c.done = true;
                else if (endOfFrame ? c.endOfFrame : !c.endOfFrame && frame > c.frame && time >= c.wake - 1e-4 && (c.wait == null || c.wait.done)) Advance(c);
            }
            routines.RemoveAll(c => c.done);
        }

        // Calls a method by name on any visibility, with the value when it takes one, else with none.
        internal static void Send(object target, string name, object value, bool log = true)
        {
            MethodInfo mi = Find(target.GetType(), name, value);
            if (mi == null) return;
            object[] args = mi.GetParameters().Length == 1 ? new[] { value } : null;
            if (!log) { mi.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); return; }
            try { mi.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Console.WriteLine(e); }
        }

        static MethodInfo Find(Type type, string name, object value)
        {
            MethodInfo none = null;
            var key = Tuple.Create(type, name);
            if (value == null && found.TryGetValue(key, out none)) return none;
            for (Type t = type; t != null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name) continue;
                    ParameterInfo[] ps = mi.GetParameters();
                    if (ps.Length == 1 && value != null && ps[0].ParameterType.IsInstanceOfType(value)) return mi;
                    if (ps.Length == 0 && none == null) none = mi;
                }
            if (value == null) found[key] = none;
            return none;
        }
    }

    public static class Time
    {
        /// <summary>
        /// This is always FrameTime, so any code that scales by deltaTime sees the same value every
        /// frame.
        /// </summary>
        public static float deltaTime { get { return EngineHost.FrameTime; } }
        public static float time { get { return (float)EngineHost.time; } }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get { return EngineHost.mouse; } }
        public static bool GetKeyDown(KeyCode key) { return EngineHost.keys.Contains(key); }
    }

    public static class Application
    {
        /// <summary>
        /// This is always "1.0", unlike Unity, which returns the version set for the project.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static void Quit() { EngineHost.Quit(); }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This is a fresh random value at start-up and at each Reset, unlike Unity, which gives
        /// the same identifier for a device across runs.
        /// </summary>
        public static string deviceUniqueIdentifier { get; internal set; } = Guid.NewGuid().ToString("N");
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            Object o;
            EngineHost.resources.TryGetValue(path, out o);
            return o;
        }

        // Missing art (a sprite or texture) is a blank placeholder named after the path.
        public static T Load<T>(string path) where T : Object
        {
            T o = Load(path) as T;
            // Unity returns null for any missing resource, while this stub only returns null for
            // types other than Sprite and Texture.
            if (o == null && (typeof(T) == typeof(Sprite) || typeof(Texture).IsAssignableFrom(typeof(T))))
            {
                o = (T)Activator.CreateInstance(typeof(T), true);
                o.name = path;
            }
            return o;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs = new Dictionary<string, object>();
        static string file;
        public static bool HasKey(string key) { return prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { prefs.Remove(key); Write(); }
        public static void DeleteAll() { prefs.Clear(); Write(); }
        /// <summary>
        /// This does nothing because Write already saves the file at each change, unlike Unity,
        /// which writes the preferences to disk only here or on quit.
        /// </summary>
        public static void Save() { }
        public static void SetInt(string key, int value) { prefs[key] = value; Write(); }
        public static void SetFloat(string key, float value) { prefs[key] = value; Write(); }
        public static void SetString(string key, string value) { prefs[key] = value; Write(); }
        public static int GetInt(string key, int defaultValue = 0) { object v; return prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { object v; return prefs.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { object v; return prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }

        // The host's side: read the values kept in the file, and write it at each change.
        public static void KeepIn(string path)
        {
            file = path;
            if (!File.Exists(path)) return;
            foreach (var p in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path)))
                prefs[p.Key] = p.Value[0] == "int" ? int.Parse(p.Value[1], CultureInfo.InvariantCulture)
                    : p.Value[0] == "float" ? float.Parse(p.Value[1], CultureInfo.InvariantCulture) : (object)p.Value[1];
        }

        static void Write()
        {
            if (file == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(prefs.ToDictionary(p => p.Key, p => new[] {
                p.Value is int ? "int" : p.Value is float ? "float" : "string", Convert.ToString(p.Value, CultureInfo.InvariantCulture) })));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = EngineHost.scene }; }
        public static void LoadScene(string sceneName) { EngineHost.nextScene = sceneName; }
    }
}
