// Stand-in for the Unity engine (UnityEngine): objects, components and their lifecycle, the
// player's frame loop, Invoke, Time, Input, Screen, PlayerPrefs and the small value types the
// scripts use. Only what the app's scripts and the start call, each doing what the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = string.Empty;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        internal Object CloneObject() { return (Object)MemberwiseClone(); }

        /// <summary>
        /// A component passed here is ignored; Unity's Destroy removes that component from its
        /// object.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null) Player.Destroy(go);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // Unity keeps only root objects across loads and warns for others; here a child is
            // flagged too, though it still goes when its root is destroyed.
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.persistent = true;
        }

        /// <summary>
        /// Only a GameObject original can be cloned here, and a component original throws
        /// InvalidCastException; Unity clones the component's whole object and returns the matching
        /// copy. worldPositionStays is ignored.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)(Object)Player.Clone((GameObject)(Object)original, parent);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject != null ? gameObject.name : base.name; }
            set { if (gameObject != null) gameObject.name = value; else base.name = value; }
        }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>()
        {
            return transform.Subtree().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enabledState, started;

        public void Invoke(string methodName, float time) { Player.Invoke(this, methodName, time); }
        public void CancelInvoke(string methodName) { Player.CancelInvoke(this, methodName); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool persistent;

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here; Unity's constructor gives a plain Transform.
            Attach(new RectTransform());
            Player.roots.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return activeFlag; } }
        public bool activeInHierarchy
        {
            get { return activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            Attach(component);
            Player.Added(component as MonoBehaviour);
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(); }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            Player.Refresh(this);
        }

        // Calls the method of that name on every behaviour of this object.
        public void SendMessage(string methodName, object value)
        {
            // A name no behaviour defines passes silently here; Unity's SendMessage, by default,
            // logs an error when no receiver is found.
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                Player.Call(behaviour, methodName, value);
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform parent { get { return parentTransform; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Player.Reparent(gameObject, newParent);
            Player.Refresh(gameObject);
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return gameObject;
            foreach (Transform child in children.ToList())
            {
                foreach (GameObject go in child.Subtree()) yield return go;
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// Here the rect is the sizeDelta placed at the origin, whatever the anchors and pivot; in
        /// Unity the size matches sizeDelta only when the anchors meet, and x and y follow the
        /// pivot.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }
    }

    /// <summary>
    /// The player's part: scene builders, the frame loop, activation, destruction and Invoke.
    /// Tests and the start drive it one frame at a time.
    /// </summary>
    public static class Player
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<GameObject> destroyQueue = new List<GameObject>();
        private static readonly List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static bool building;
        internal static float skipped;
        // While paused no frame runs and game time stands still; real time goes on.
        private static float pausedAt = -1, pausedFor;
        internal static Thread mainThread;
        internal static AsyncOperation pendingLoad;

        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        public static int loadedScene = -1;
        public static bool quit;

        static Player()
        {
            // The engine logs an exception that escapes a script's own thread and plays on.
            ExceptionHandling.SetUnhandledExceptionHandler(e => { Debug.Log(e); return true; });
        }

        public static IEnumerable<GameObject> Roots { get { return roots.ToList(); } }

        /// <summary>Moves the clock forward, as if that many seconds had passed.</summary>
        public static void Skip(float seconds) { skipped += seconds; }

        /// <summary>Builds objects: fields are set first, then Awake and OnEnable run.</summary>
        public static void Build(Action builder)
        {
            int first = behaviours.Count;
            mainThread = Thread.CurrentThread;
            building = true;
            try { builder(); }
            finally { building = false; }
            foreach (MonoBehaviour behaviour in behaviours.Skip(first).ToList()) Wake(behaviour);
        }

        internal static float Realtime { get { return (float)clock.Elapsed.TotalSeconds + skipped; } }

        public static void Frame()
        {
            mainThread = Thread.CurrentThread;
            if (pausedAt >= 0) return;
            Time.time = Realtime - pausedFor;
            Input.NextFrame();
            StartNew();
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (b.enabledState && b.started && !b.destroyed) Call(b, "Update");
            }
            foreach (var due in invokes.Where(i => i.Item3 <= Time.time).ToList())
            {
                invokes.Remove(due);
                if (!due.Item1.destroyed) Call(due.Item1, due.Item2);
            }
            Loom.Drain();
            LeanTween.Step();
            foreach (GameObject go in destroyQueue.ToList()) DestroyNow(go);
            destroyQueue.Clear();
            if (pendingLoad != null && pendingLoad.allowSceneActivation)
            {
                int index = pendingLoad.index;
                pendingLoad = null;
                foreach (GameObject root in roots.ToList())
                {
                    if (!root.persistent) DestroyNow(root);
                }
                loadedScene = index;
                Build(scenes[index]);
                // A loaded scene starts before its first frame shows, so no input comes before Start.
                StartNew();
            }
            else if (pendingLoad != null)
            {
                pendingLoad.progress = 0.9f;
            }
        }

        private static void StartNew()
        {
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (b.enabledState && !b.started && !b.destroyed) { b.started = true; Call(b, "Start"); }
            }
        }

        /// <summary>Sends OnApplicationPause to every enabled behaviour; frames stop until resumed.</summary>
        public static void Pause(bool paused)
        {
            if (paused && pausedAt < 0) pausedAt = Realtime;
            else if (!paused && pausedAt >= 0) { pausedFor += Realtime - pausedAt; pausedAt = -1; }
            foreach (MonoBehaviour b in behaviours.Where(b => b.enabledState).ToList()) Call(b, "OnApplicationPause", paused);
        }

        /// <summary>Destroys every object, kept ones too, and forgets what was pending.</summary>
        public static void Reset()
        {
            foreach (GameObject root in roots.ToList()) DestroyNow(root);
            destroyQueue.Clear();
            invokes.Clear();
            pendingLoad = null;
            Pause(false);
            loadedScene = -1;
            quit = false;
            Loom.Clear();
            LeanTween.tweens.Clear();
        }

        internal static void Added(MonoBehaviour behaviour)
        {
            if (behaviour == null) return;
            behaviours.Add(behaviour);
            if (!building) Wake(behaviour);
        }

        internal static void Refresh(GameObject go)
        {
            if (building) return;
            foreach (GameObject g in go.transform.Subtree().ToList())
            {
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) Wake(b);
            }
        }

        private static void Wake(MonoBehaviour b)
        {
            if (b.destroyed) return;
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
                active = b.gameObject.activeInHierarchy && !b.destroyed;
            }
            if (active && !b.enabledState)
            {
                b.enabledState = true;
                Call(b, "OnEnable");
            }
            else if (!active && b.enabledState)
            {
                b.enabledState = false;
                Call(b, "OnDisable");
            }
        }

        internal static void Reparent(GameObject go, Transform newParent)
        {
            Transform t = go.transform;
            if (t.parentTransform != null) t.parentTransform.children.Remove(t);
            else roots.Remove(go);
            t.parentTransform = newParent;
            if (newParent != null) newParent.children.Add(t);
            else roots.Add(go);
        }

        internal static void Destroy(GameObject go)
        {
            if (!destroyQueue.Contains(go)) destroyQueue.Add(go);
        }

        private static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            List<GameObject> all = go.transform.Subtree().ToList();
            List<MonoBehaviour> own = all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in own.Where(b => b.enabledState))
            {
                b.enabledState = false;
                Call(b, "OnDisable");
            }
            foreach (MonoBehaviour b in own.Where(b => b.awoken)) Call(b, "OnDestroy");
            foreach (GameObject g in all)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            behaviours.RemoveAll(b => b.destroyed);
            invokes.RemoveAll(i => i.Item1.destroyed);
            Reparent(go, null);
            roots.Remove(go);
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(original, map);
            foreach (MonoBehaviour c in map.Values.OfType<MonoBehaviour>())
            {
                for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = f.GetValue(c);
                        Object target;
                        // Only Object fields and Object arrays are pointed at the copies; other
                        // fields, lists included, keep the original's references, while Unity's
                        // Instantiate gives the copy its own copies of serialized lists.
                        if (value is Object && map.TryGetValue((Object)value, out target)) f.SetValue(c, target);
                        else if (value is Events.UnityEventBase) f.SetValue(c, Activator.CreateInstance(value.GetType()));
                        else if (value is Object[])
                        {
                            Array array = (Array)((Array)value).Clone();
                            for (int i = 0; i < array.Length; i++)
                            {
                                Object item = (Object)array.GetValue(i);
                                if (item != null && map.TryGetValue(item, out target)) array.SetValue(target, i);
                            }
                            f.SetValue(c, array);
                        }
                    }
                }
            }
            Reparent(copy, parent);
            foreach (MonoBehaviour b in map.Values.OfType<MonoBehaviour>()) Added(b);
            return copy;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name);
            copy.activeFlag = original.activeFlag;
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.localScale = original.transform.localScale;
            ((RectTransform)copy.transform).sizeDelta = ((RectTransform)original.transform).sizeDelta;
            foreach (Component c in original.components.Skip(1))
            {
                Component clone = (Component)c.CloneObject();
                MonoBehaviour b = clone as MonoBehaviour;
                if (b != null) b.awoken = b.enabledState = b.started = false;
                copy.Attach(clone);
                map[c] = clone;
            }
            foreach (Transform child in original.transform.children)
            {
                Reparent(CloneTree(child.gameObject, map), copy.transform);
            }
            return copy;
        }

        internal static void Invoke(MonoBehaviour b, string method, float delay)
        {
            invokes.Add(Tuple.Create(b, method, Time.time + delay));
        }

        internal static void CancelInvoke(MonoBehaviour b, string method)
        {
            invokes.RemoveAll(i => i.Item1 == b && i.Item2 == method);
        }

        /// <summary>Calls a script's method by name, with or without its one argument.</summary>
        internal static void Call(MonoBehaviour b, string method, object arg = null)
        {
            string key = b.GetType().FullName + "." + method;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
                }
                methods[key] = m;
            }
            if (m == null) return;
            try
            {
                m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get { return Player.Realtime; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        private static HashSet<KeyCode> pending = new HashSet<KeyCode>();
        private static HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        /// <summary>The key is down for the whole next frame.</summary>
        public static void PressKey(KeyCode key) { pending.Add(key); }

        internal static void NextFrame()
        {
            down = pending;
            pending = new HashSet<KeyCode>();
        }
    }

    public enum ScreenOrientation { Portrait, LandscapeLeft }

    public static class Screen
    {
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        /// <summary>
        /// Fixed sizes here: 1080 by 1920 in portrait, 1920 by 1080 otherwise; Unity reports the
        /// real screen or window.
        /// </summary>
        public static int width { get { return orientation == ScreenOrientation.Portrait ? 1080 : 1920; } }
        public static int height { get { return orientation == ScreenOrientation.Portrait ? 1920 : 1080; } }
    }

    public static class Application
    {
        /// <summary>
        /// Here Quit only raises Player.quit; Unity ends the player, and ignores the call in the
        /// editor.
        /// </summary>
        public static void Quit() { Player.quit = true; }
    }

    /// <summary>Kept in a JSON file: PLAYERPREFS_FILE, or .playerprefs.json in the home folder.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string loadedFrom;

        private static string FilePath
        {
            get
            {
                return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".playerprefs.json");
            }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static int GetInt(string key, int defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Each set writes the whole file at once here; Unity keeps changes in memory until
            // PlayerPrefs.Save or quitting.
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(values));
        }

        public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) { MainThread("RandomRangeInt"); lock (random) return random.Next(min, max); }
        /// <summary>
        /// The result is always below max here; Unity's float Range can return max itself.
        /// </summary>
        public static float Range(float min, float max) { MainThread("Range"); lock (random) return min + (float)random.NextDouble() * (max - min); }

        // As in the engine, which throws when a script calls it from another thread.
        private static void MainThread(string name)
        {
            // Unity throws UnityException with this message; here it is an
            // InvalidOperationException.
            if (Thread.CurrentThread != Player.mainThread) throw new InvalidOperationException(name + " can only be called from the main thread.");
        }
    }

    public static class Mathf
    {
        public static float Clamp01(float value) { return Math.Max(0f, Math.Min(1f, value)); }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color red { get { return new Color(1f, 0f, 0f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
        public static Color white { get { return new Color(1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f); } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = Color.white;
            uint rgb;
            // Only #RRGGBB is read here; Unity also accepts #RGB, #RGBA, #RRGGBBAA and color names
            // such as red.
            if (htmlString == null || !htmlString.StartsWith("#") || htmlString.Length != 7
                || !uint.TryParse(htmlString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
                return false;
            color = new Color((rgb >> 16 & 255) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f);
            return true;
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class Material : Object { }

    public class Canvas : Behaviour
    {
        /// <summary>
        /// Does nothing here; in Unity it brings every canvas's pending layout and geometry up to
        /// date.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }
}
