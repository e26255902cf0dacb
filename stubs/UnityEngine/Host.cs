// Stand-in for the Unity engine's player loop and its services (time, input, screen, level
// loading, player prefs, resources, logging). Host is the part that tests and the example drive in
// place of the engine: it resets the world, builds scenes from code registered by name, steps
// time, delivers touches, contacts and visibility, and records the sounds played and levels loaded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Host
    {
        public struct Played { public string Name; public float Time; public override string ToString() => $"{Time:F2}s {Name}"; }

        public const float FrameTime = 0.02f;
        public static readonly List<Played> Sounds = new List<Played>();
        public static readonly List<string> Loads = new List<string>();
        public static readonly List<string> Logs = new List<string>();
        public static readonly List<Exception> Errors = new List<Exception>();
        public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
        public static string[] Layers;
        public static SystemLanguage Language;
        /// <summary>A desktop or the editor: the pointer is a mouse, so touches drive only the mouse
        /// and Input.touchCount stays 0.</summary>
        public static bool Mouse;
        public static event Action Resetting;

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Touch> s_Touches = new List<Touch>();
        internal static bool s_Deferring;
        internal static int s_Frame;
        internal static double s_Time;
        static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();
        static string s_PendingLoad;
        static AsyncOperation s_PendingOp;

        static Host() { Reset(Path.Combine(Path.GetTempPath(), "game-data")); }

        /// <summary>Throws away the whole world and starts over with an empty scene over dataPath.</summary>
        public static void Reset(string dataPath)
        {
            foreach (GameObject go in s_Objects) go.m_Destroyed = true;
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_Destroys.Clear();
            s_Scenes.Clear();
            s_Touches.Clear();
            Sounds.Clear(); Loads.Clear(); Logs.Clear(); Errors.Clear(); Assets.Clear();
            s_PendingLoad = null;
            s_Deferring = false;
            s_Frame = 0;
            s_Time = 0;
            Random.s_Random = new System.Random(1);
            Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = dataPath;
            Application.loadedLevelName = "";
            PlayerPrefs.s_Values = null;
            Language = SystemLanguage.English;
            Mouse = false;
            Screen.width = 2048;
            Screen.height = 1536;
            Layers = new string[32];
            Layers[0] = "Default"; Layers[1] = "TransparentFX"; Layers[2] = "Ignore Raycast"; Layers[4] = "Water"; Layers[5] = "UI";
            Physics2D.Reset();
            Resetting?.Invoke();
        }

        /// <summary>Registers the code that builds a scene's objects when the level of that name loads.</summary>
        public static void Register(string scene, Action builder) => s_Scenes[scene] = builder;

        /// <summary>Runs code that creates objects as a scene file would hold them: their Awake and
        /// OnEnable run after all of it, with every field already set.</summary>
        public static void Build(Action builder)
        {
            bool was = s_Deferring;
            s_Deferring = true;
            try { builder(); }
            finally { s_Deferring = was; }
            if (!was)
            {
                foreach (GameObject go in s_Objects.ToArray())
                {
                    if (go.IsLive && go.transform.parent == null) AwakenHierarchy(go);
                }
            }
        }

        /// <summary>Makes a hierarchy an asset (a prefab): out of the scene, only a source for Instantiate.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.m_IsAsset = true;
            s_Objects.Remove(go);
            foreach (Transform child in go.transform.m_Children) Prefab(child.gameObject);
            return go;
        }

        /// <summary>Loads a level at once, as Application.LoadLevel does at the end of a frame.</summary>
        public static void Load(string scene)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.transform.parent == null && !go.m_Persistent) DestroyNow(go);
            }
            s_Destroys.RemoveAll(d => !d.Key);
            Application.loadedLevelName = scene;
            Loads.Add(scene);
            if (s_Scenes.TryGetValue(scene, out Action builder)) Build(builder);
        }

        public static void Step(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Frame()
        {
            s_Frame++;
            s_Time = s_Frame * (double)FrameTime;
            RunStarts();
            ForEachStarted("FixedUpdate");
            Physics2D.Step(FrameTime);
            ForEachStarted("Update");
            RunCoroutines(false);
            ForEachStarted("LateUpdate");
            AudioSource.Step(FrameTime);
            RunCoroutines(true);
            for (int i = s_Touches.Count - 1; i >= 0; i--)
            {
                if (s_Touches[i].phase == TouchPhase.Ended) s_Touches.RemoveAt(i);
                else s_Touches[i] = s_Touches[i].With(TouchPhase.Stationary);
            }
            foreach (var d in s_Destroys.Where(d => d.Value <= s_Time + 1e-6).ToList())
            {
                s_Destroys.Remove(d);
                DestroyNow(d.Key);
            }
            if (s_PendingLoad != null)
            {
                string scene = s_PendingLoad;
                AsyncOperation op = s_PendingOp;
                s_PendingLoad = null;
                Load(scene);
                op.isDone = true;
            }
        }

        internal static AsyncOperation QueueLoad(string scene)
        {
            s_PendingLoad = scene;
            return s_PendingOp = new AsyncOperation();
        }

        // ---- input, contacts and visibility, as the engine and NGUI would deliver them ----

        public static void TouchDown(Vector2 position, int finger = 0) =>
            s_Touches.Add(new Touch { fingerId = finger, position = position, phase = TouchPhase.Began });

        public static void TouchMove(Vector2 position, int finger = 0)
        {
            int i = s_Touches.FindIndex(t => t.fingerId == finger);
            Touch touch = s_Touches[i];
            touch.position = position;
            if (touch.phase != TouchPhase.Began) touch.phase = TouchPhase.Moved;
            s_Touches[i] = touch;
        }

        public static void TouchUp(int finger = 0)
        {
            int i = s_Touches.FindIndex(t => t.fingerId == finger);
            s_Touches[i] = s_Touches[i].With(TouchPhase.Ended);
        }

        /// <summary>NGUI's press on an object: OnPress(true/false) with UICamera.currentObject set. NGUI
        /// finds what a touch hits by its collider: an object whose 2D colliders are all off gets no
        /// press down or click (a release still reaches the object pressed).</summary>
        public static void Press(GameObject go, bool down) { if (!down || Hittable(go)) SendUI(go, "OnPress", down); }
        static bool Hittable(GameObject go)
        {
            Collider2D[] colliders = go.GetComponents<Collider2D>();
            return colliders.Length == 0 || colliders.Any(c => c.enabled);
        }
        public static void Drag(GameObject go, Vector2 screenDelta) => SendUI(go, "OnDrag", screenDelta);
        public static void DragOver(GameObject go, GameObject dragged = null) => SendUI(go, "OnDragOver", dragged);
        public static void Click(GameObject go)
        {
            if (!Hittable(go)) return;
            Press(go, true);
            Press(go, false);
            SendUI(go, "OnClick", null);
        }
        static void SendUI(GameObject go, string message, object arg)
        {
            UICamera.currentObject = go;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Sends a message to every active object in the scene (e.g. FingerGestures' OnFingerDown).</summary>
        public static void Broadcast(string message, object arg = null)
        {
            foreach (GameObject go in s_Objects.Where(g => g.transform.parent == null).ToArray()) go.BroadcastMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        public static void SetVisible(GameObject go, bool visible)
        {
            bool changed = false;
            foreach (Renderer r in go.GetComponents<Renderer>())
            {
                changed |= r.m_IsVisible != visible;
                r.m_IsVisible = visible;
            }
            if (changed) go.SendMessage(visible ? "OnBecameVisible" : "OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Delivers OnTrigger{phase}2D ("Enter", "Stay" or "Exit") between two objects'
        /// colliders, unless the pair is ignored or a collider is off. Returns whether it was delivered.</summary>
        public static bool Trigger(GameObject a, GameObject b, string phase = "Enter")
        {
            Collider2D ca = a.GetComponent<Collider2D>(), cb = b.GetComponent<Collider2D>();
            if (!Touching(ca, cb, phase)) return false;
            Deliver(a, "OnTrigger" + phase + "2D", cb);
            Deliver(b, "OnTrigger" + phase + "2D", ca);
            return true;
        }

        /// <summary>Delivers OnCollision{phase}2D between two objects; see Trigger.</summary>
        public static bool Collide(GameObject a, GameObject b, string phase = "Enter")
        {
            Collider2D ca = a.GetComponent<Collider2D>(), cb = b.GetComponent<Collider2D>();
            if (!Touching(ca, cb, phase)) return false;
            Deliver(a, "OnCollision" + phase + "2D", new Collision2D(cb, b));
            Deliver(b, "OnCollision" + phase + "2D", new Collision2D(ca, a));
            return true;
        }

        static bool Touching(Collider2D a, Collider2D b, string phase) =>
            phase == "Exit" || !(a && b) || (a.enabled && b.enabled && !Physics2D.GetIgnoreCollision(a, b));

        static void Deliver(GameObject go, string message, object arg)
        {
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody2D body = go.GetComponent<Rigidbody2D>();
            for (Transform t = go.transform.parent; body == null && t != null; t = t.parent)
            {
                body = t.GetComponent<Rigidbody2D>();
                if (body) body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        // ---- the object life cycle ----

        internal static void Awaken(Component c)
        {
            if (c is Behaviour b && !b.m_Awoken)
            {
                b.m_Awoken = true;
                Call(b, "Awake", null, false);
                if (b.enabled && b) Call(b, "OnEnable", null, false);
            }
        }

        internal static void AwakenHierarchy(GameObject go)
        {
            if (!go.IsLive || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray()) Awaken(c);
            foreach (Transform child in go.transform.m_Children.ToArray()) AwakenHierarchy(child.gameObject);
        }

        internal static void ChangeActive(GameObject go, Action change)
        {
            var tree = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
            var before = tree.Select(g => g.activeInHierarchy).ToList();
            change();
            if (go.transform.parent != null && go.transform.parent.gameObject.m_IsAsset && !go.m_IsAsset) Prefab(go);
            if (!go.IsLive || s_Deferring) return;
            for (int i = 0; i < tree.Count; i++)
            {
                bool now = tree[i].activeInHierarchy;
                if (now == before[i]) continue;
                foreach (Behaviour b in tree[i].m_Components.OfType<Behaviour>().ToArray())
                {
                    if (now && !b.m_Awoken) Awaken(b);
                    else if (b.m_Awoken && b.enabled) Call(b, now ? "OnEnable" : "OnDisable", null, false);
                }
            }
        }

        static IEnumerable<MonoBehaviour> LiveBehaviours() =>
            s_Objects.ToArray().Where(g => g.IsLive && g.activeInHierarchy).SelectMany(g => g.m_Components.OfType<MonoBehaviour>().ToArray());

        static void RunStarts()
        {
            for (int round = 0; round < 20; round++)
            {
                var pending = LiveBehaviours().Where(b => b.m_Awoken && !b.m_Started && b.enabled).ToList();
                if (pending.Count == 0) return;
                foreach (MonoBehaviour b in pending)
                {
                    if (!b || b.m_Started) continue;
                    b.m_Started = true;
                    if (Call(b, "Start", null, false) is IEnumerator routine) StartCoroutine(b, routine);
                }
            }
        }

        static void ForEachStarted(string message)
        {
            foreach (MonoBehaviour b in LiveBehaviours())
            {
                if (b && b.m_Started && b.enabled && b.gameObject.activeInHierarchy) Call(b, message, null, false);
            }
        }

        internal static void QueueDestroy(Object obj, double time) => s_Destroys.Add(new KeyValuePair<Object, double>(obj, time));

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
                DestroyTree(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                Retire(c);
                c.gameObject.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.m_Children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.m_Components.ToArray()) Retire(c);
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        static void Retire(Component c)
        {
            if (c is Behaviour b && b.m_Awoken)
            {
                if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable", null, false);
                Call(b, "OnDestroy", null, false);
            }
            c.m_Destroyed = true;
        }

        // ---- messages ----

        /// <summary>Calls a script's method by name, as SendMessage and the player loop do. An
        /// exception inside is logged and kept in Errors, and the loop goes on, as in the engine.</summary>
        internal static object Call(Component target, string name, object arg, bool withArg)
        {
            MethodInfo method = FindMethod(target.GetType(), name, arg, withArg);
            if (method == null) return null;
            try
            {
                object[] args = method.GetParameters().Length == 0 ? null : new[] { arg };
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static MethodInfo FindMethod(Type type, string name, object arg, bool withArg)
        {
            if (!s_Methods.TryGetValue((type, name), out MethodInfo[] methods))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1 && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
                    }
                }
                s_Methods[(type, name)] = methods = list.ToArray();
            }
            if (withArg)
            {
                foreach (MethodInfo m in methods)
                {
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
                }
            }
            return methods.FirstOrDefault(m => m.GetParameters().Length == 0);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner };
            co.m_Routines.Push(routine);
            Advance(co);
            if (!co.m_Done) s_Coroutines.Add(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (true)
            {
                IEnumerator top = co.m_Routines.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_Done = true;
                    return;
                }
                if (!moved)
                {
                    co.m_Routines.Pop();
                    if (co.m_Routines.Count == 0) { co.m_Done = true; return; }
                    continue;
                }
                if (top.Current is IEnumerator inner) { co.m_Routines.Push(inner); continue; }
                co.m_Wait = top.Current;
                co.m_WakeFrame = s_Frame;
                if (co.m_Wait is WaitForSeconds w) co.m_WakeTime = s_Time + w.m_Seconds;
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (!co.m_Owner || !co.m_Owner.gameObject.activeInHierarchy) { co.m_Done = true; continue; }
                bool ready;
                switch (co.m_Wait)
                {
                    case WaitForEndOfFrame _: ready = endOfFrame; break;
                    case WaitForSeconds _: ready = !endOfFrame && co.m_WakeFrame < s_Frame && s_Time >= co.m_WakeTime - 1e-6; break;
                    case AsyncOperation op: ready = !endOfFrame && op.isDone; break;
                    case Coroutine other: ready = !endOfFrame && other.m_Done; break;
                    default: ready = !endOfFrame && co.m_WakeFrame < s_Frame; break;
                }
                if (ready) Advance(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }
    }

    public static partial class Time
    {
        /// <summary>
        /// Time only advances when the host steps a frame. It is the frame count times FrameTime
        /// and goes back to zero on Host.Reset, whereas Unity's Time.time follows the real clock.
        /// </summary>
        public static float time => (float)Host.s_Time;
        /// <summary>
        /// Every frame lasts exactly FrameTime and there is no time scale, so deltaTime and
        /// unscaledDeltaTime are both 0.02 here. In Unity they change from frame to frame, and only
        /// deltaTime follows the time scale.
        /// </summary>
        public static float deltaTime => Host.FrameTime;
        public static float fixedDeltaTime => Host.FrameTime;
        public static float unscaledDeltaTime => Host.FrameTime;
        public static int frameCount => Host.s_Frame;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public partial struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
        internal Touch With(TouchPhase p) { Touch t = this; t.phase = p; return t; }
    }

    public static partial class Input
    {
        public static int touchCount => Host.Mouse ? 0 : Host.s_Touches.Count;
        public static Touch GetTouch(int index) => Host.s_Touches[index];
        /// <summary>
        /// Gives the first touch's position, or zero when nothing touches. Unity reports the
        /// pointer's position whether or not a button is held.
        /// </summary>
        public static Vector3 mousePosition => Host.s_Touches.Count > 0 ? (Vector3)Host.s_Touches[0].position : Vector3.zero;
        /// <summary>
        /// The button argument is ignored here and in the two methods below: any touch counts as
        /// every mouse button, whereas Unity tells left, right and middle apart.
        /// </summary>
        public static bool GetMouseButton(int button) => Host.s_Touches.Count > 0;
        public static bool GetMouseButtonDown(int button) => Host.s_Touches.Any(t => t.phase == TouchPhase.Began);
        public static bool GetMouseButtonUp(int button) => Host.s_Touches.Any(t => t.phase == TouchPhase.Ended);
    }

    public static partial class Screen
    {
        /// <summary>
        /// Settable here, unlike Unity's read-only Screen.width and Screen.height. Host.Reset sets
        /// 2048 by 1536.
        /// </summary>
        public static int width { get; set; }
        public static int height { get; set; }
    }

    /// <summary>
    /// Only three of Unity's many system languages exist in this enum.
    /// </summary>
    public enum SystemLanguage { English, Chinese, Unknown }

    public static partial class Application
    {
        public static string persistentDataPath { get; internal set; }
        public static string loadedLevelName { get; internal set; }
        /// <summary>
        /// Always false, even where Unity, run in the editor, gives true.
        /// </summary>
        public static bool isEditor => false;
        public static SystemLanguage systemLanguage => Host.Language;
        public static void LoadLevel(string name) => Host.QueueLoad(name);
        public static AsyncOperation LoadLevelAsync(string name) => Host.QueueLoad(name);
    }

    /// <summary>Kept as key=value lines in PlayerPrefs.txt under persistentDataPath.</summary>
    public static partial class PlayerPrefs
    {
        internal static Dictionary<string, string> s_Values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        static Dictionary<string, string> Values => s_Values ??= File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
            // The whole file is rewritten on every SetInt, whereas Unity keeps changes in memory
            // until PlayerPrefs.Save or quitting.
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    /// <summary>Returns what the host registered in Host.Assets; a missing sound or texture is a
    /// blank placeholder, anything else missing (or a path with a file extension) is null.</summary>
    public static partial class Resources
    {
        public static Object Load(string path) => Host.Assets.TryGetValue(path, out Object o) ? o : null;
        /// <summary>
        /// A missing audio clip or texture comes back as a new placeholder named after the last
        /// path segment, for example "Sounds/pop" gives a clip named "pop". Unity's Resources.Load
        /// gives null for any path that holds no asset.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (Load(path) is T found) return found;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            // The engine's paths leave out the file extension: one written with it finds nothing.
            if (Path.HasExtension(name)) return null;
            if (typeof(T) == typeof(AudioClip)) return (T)(Object)new AudioClip { name = name };
            if (typeof(T) == typeof(Texture2D)) return (T)(Object)new Texture2D(4, 4) { name = name };
            return null;
        }
    }

    public static partial class Debug
    {
        /// <summary>
        /// Nothing is printed, unlike in Unity's console: the text only joins Host.Logs, and a null
        /// message is kept as null.
        /// </summary>
        public static void Log(object message) => Host.Logs.Add(message?.ToString());
        public static void LogException(Exception e)
        {
            // The exception is only recorded in Errors and Logs, not shown in a console as Unity
            // does.
            Host.Errors.Add(e);
            Host.Logs.Add("Exception: " + e);
        }
    }

    public static partial class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// Draws nothing, whereas Unity draws the box in the scene view.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
