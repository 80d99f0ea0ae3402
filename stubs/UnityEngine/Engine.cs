// A plain stand-in for the Unity engine, written for the scripts in src/: the frame loop, time, input,
// resources and scene loads that the host drives.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // What the host uses to run the scripts: it registers scene builders and resources, then runs frames.
    public static class Engine
    {
        public const float Step = 0.02f;
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static readonly List<Exception> errors = new List<Exception>();
        public static bool quit;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static bool building;
        internal static long frame;
        internal static string pendingScene;
        static double fixedLag;

        // The scene's objects (a destroyed one has left the list), active or not, in the order they were made.
        public static IEnumerable<GameObject> Objects => objects;

        public static void Resource(string path, Object obj)
        {
            resources[path] = obj;
            if (obj is GameObject go) MakeAsset(go);
        }

        // An asset is outside every scene: no messages, not found by Find, kept across scene loads.
        public static GameObject MakeAsset(GameObject go)
        {
            go.asset = true;
            objects.Remove(go);
            foreach (Transform c in go.transform) MakeAsset(c.gameObject);
            return go;
        }

        public static void Load(string name)
        {
            Action build = scenes[name];
            pendingScene = null;
            foreach (GameObject o in objects.ToArray()) Kill(o);
            objects.Clear();
            coroutines.Clear();
            destroys.Clear();
            Physics.touching.Clear();
            building = true;
            try { build(); }
            finally { building = false; }
            foreach (GameObject o in objects.Where(o => o.transform.parent == null).ToList()) Made(o);
            Broadcast("Start");
        }

        public static void Frame()
        {
            frame++;
            Time.realtime += Step;
            Time.time += Step * Time.timeScale;
            Time.deltaTime = Step * Time.timeScale;
            Broadcast("Start");
            fixedLag += Step * Time.timeScale;
            while (fixedLag >= Step - 1e-9)
            {
                fixedLag -= Step;
                Time.deltaTime = Step;
                Broadcast("FixedUpdate");
                Physics.Simulate(Step);
            }
            Time.deltaTime = Step * Time.timeScale;
            Broadcast("Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (c.Due) c.Step();
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var d in destroys.Where(d => d.at <= Time.time + 1e-9).ToList())
            {
                destroys.Remove(d);
                if (d.obj is GameObject go) Kill(go);
            }
            Input.EndFrame();
            if (pendingScene != null) Load(pendingScene);
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / Step) && !quit; i++) Frame();
        }

        public static void Fail(Exception e)
        {
            errors.Add(e);
            Console.Error.WriteLine(e);
        }

        static void Broadcast(string message)
        {
            foreach (GameObject o in objects.ToArray()) Send(o, message);
        }

        internal static void Send(GameObject o, string message, params object[] args)
        {
            if (o.destroyed || o.asset || !o.activeInHierarchy) return;
            foreach (Component c in o.components.ToArray())
                if (c is MonoBehaviour m) m.Send(message, args);
        }

        // The components of type T on the scene's active objects.
        internal static List<T> All<T>() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        // A destroyed object leaves the scene with its children.
        static void Kill(GameObject go)
        {
            if (go.destroyed || go.asset) return;
            foreach (Transform c in go.transform.children.ToArray()) Kill(c.gameObject);
            go.destroyed = go.transform.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            objects.Remove(go);
            go.transform.parent = null;
        }

        // Awake for a new object's behaviours, once every object it brings exists.
        internal static void Made(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) (c as MonoBehaviour)?.Awaken();
            foreach (Transform t in go.transform) Made(t.gameObject);
        }

        // Instantiate: the object, its children and their components, field by field; references
        // into the copied tree point at the copy.
        internal static GameObject Copy(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject root = Clone(original, null, map);
            root.name = original.name + "(Clone)";
            foreach (var (from, to) in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                for (Type t = from.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                                  System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(from);
                        f.SetValue(to, v is Object o && map.TryGetValue(o, out var mapped) ? mapped : v);
                    }
            return root;
        }

        static GameObject Clone(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.tag = original.tag;
            go.SetActive(original.activeSelf);
            map[original] = go;
            map[original.transform] = go.transform;
            if (parent != null) go.transform.parent = parent;
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localRotation = original.transform.localRotation;
            go.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(go);
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in original.transform) Clone(child.gameObject, go.transform, map);
            return go;
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1f;
        internal static double time, realtime;
    }

    public enum KeyCode { Space, Escape }

    // Set by the host: axes hold their value; a key or button is down in the frame it goes down,
    // up in the frame it goes up, and held in between.
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<object> held = new HashSet<object>(), down = new HashSet<object>(), up = new HashSet<object>();
        public static Vector3 mousePosition;

        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetMouseButton(int b) => held.Contains(b);
        public static bool GetMouseButtonDown(int b) => down.Contains(b);
        public static bool GetMouseButtonUp(int b) => up.Contains(b);

        public static void SetAxis(string name, float value) => axes[name] = value;
        // key is a KeyCode or a mouse button number.
        public static void Set(object key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed && held.Remove(key)) up.Add(key);
        }
        public static void Reset()
        {
            axes.Clear(); held.Clear(); EndFrame();
            mousePosition = Vector3.zero;
        }
        internal static void EndFrame() { down.Clear(); up.Clear(); }
    }

    public static class Application
    {
        public static void Quit() => Engine.quit = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.resources.TryGetValue(path, out var o) ? o : null;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string name) => Engine.pendingScene = name;
    }
}
