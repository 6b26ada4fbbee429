// Stand-in for the Unity engine (UnityEngine): the host API (scenes, frame loop, input, reset)
// and the lifecycle the player runs (Awake/OnEnable/Start/Update/.../OnDestroy, destroy queue).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>(), assets = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
        internal static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>(), pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<MonoBehaviour.Invocation> invokes = new List<MonoBehaviour.Invocation>();
        static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        internal static int deferring, buildingAsset, loading;
        internal static GameObject constructingFor;
        internal static bool inFrame, inEndOfFrame, firstLoad = true;
        static string pendingScene;
        static double fixedAccumulator;

        /// <summary>Exceptions thrown by game code the engine called (logged, as Unity does, and kept here).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>URLs passed to Application.OpenURL.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();
        /// <summary>Raised by Reset, after every object is gone (Zenject drops its project container).</summary>
        public static event Action ResetEvent;
        /// <summary>Suppresses Debug.Log/LogWarning output (errors still print).</summary>
        public static bool Quiet { get; set; }
        public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>Folder Resources.Load reads; default &lt;AppContext.BaseDirectory&gt;/Resources.</summary>
        public static string ResourcesPath { get => Resources.root; set { Resources.root = value; Resources.cache.Clear(); } }
        /// <summary>File PlayerPrefs lives in; default from MINOTIA_PLAYERPREFS. Setting it drops the loaded values.</summary>
        public static string PlayerPrefsPath { get => PlayerPrefs.FilePath; set => PlayerPrefs.FilePath = value; }
        /// <summary>Folder Application.persistentDataPath gives; default from MINOTIA_DATA_PATH.</summary>
        public static string PersistentDataPath { get => Application.persistentDataPath; set => Application.dataPath = value; }

        // ---- host API ----
        public static void RegisterScene(string name, Action build)
        {
            if (!builders.ContainsKey(name)) sceneOrder.Add(name);
            builders[name] = build;
        }

        public static void LoadScene(string name)
        {
            if (inFrame || loading > 0) { pendingScene = name; return; }
            pendingScene = name;
            while (pendingScene != null) { string n = pendingScene; pendingScene = null; DoLoad(n); }
        }

        public static void Frame()
        {
            if (inFrame) throw new InvalidOperationException("Engine.Frame is not reentrant");
            inFrame = true;
            try
            {
                Time.Advance();
                Input.BeginFrame();
                fixedAccumulator += Time.deltaTime;
                // Each fixed step here is Time.FrameLength long, and deltaTime is set to that
                // during FixedUpdate, while Unity takes the fixed step from Time.fixedDeltaTime, a
                // setting kept apart from the frame length.
                while (fixedAccumulator >= Time.FrameLength - 1e-6)
                {
                    fixedAccumulator -= Time.FrameLength;
                    float dt = Time.deltaTime;
                    Time.deltaTime = Time.FrameLength;
                    Broadcast("FixedUpdate", true);
                    Physics.Step(Time.FrameLength);
                    Time.deltaTime = dt;
                }
                // Start runs only after this frame's fixed steps, and FixedUpdate goes only to
                // started behaviours, so a behaviour enabled since the last frame gets no
                // FixedUpdate until the next frame; in Unity, Start comes before the first
                // FixedUpdate.
                RunStarts();
                Broadcast("Update", true);
                RunCoroutines(false);
                MonoBehaviour.RunInvokes();
                Broadcast("LateUpdate", true);
                inEndOfFrame = true;
                RunCoroutines(true);
                inEndOfFrame = false;
                ProcessDestroys();
            }
            finally { inFrame = false; inEndOfFrame = false; }
            if (pendingScene != null) LoadScene(pendingScene);
        }

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Frame(); }

        public static void Reset()
        {
            inFrame = false; deferring = 0; loading = 0; buildingAsset = 0;
            pendingAwake.Clear();
            foreach (var go in objects.ToArray()) if (!go.destroyed && (object)go.transform.parent == null) Try(() => DestroyNow(go));
            // What OnDestroy calls made while going (a singleton looked up again) goes too, unseen.
            foreach (var o in objects.ToArray().Concat<Object>(components.ToArray())) o.destroyed = true;
            foreach (var so in scriptables.ToArray()) so.destroyed = true;
            pendingScene = null; objects.Clear(); assets.Clear(); components.Clear(); scriptables.Clear(); pendingStart.Clear();
            coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); Resources.cache.Clear();
            Physics.contacts.Clear(); Exceptions.Clear(); OpenedURLs.Clear();
            Time.Reset(); Input.Reset(); fixedAccumulator = 0;
            Application.loadedLevelName = ""; Application.loadedLevel = -1; firstLoad = true;
            InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            ResetEvent?.Invoke();
        }

        public static void PressKey(KeyCode key, bool hold = false) => Input.Press(key, hold);
        public static void ReleaseKey(KeyCode key) => Input.Release(key);

        /// <summary>Sends OnApplicationPause(paused) to every active behaviour.</summary>
        public static void ApplicationPause(bool paused) => Broadcast("OnApplicationPause", false, paused);
        /// <summary>Sends OnApplicationQuit to every behaviour and saves PlayerPrefs, as quitting the player does.</summary>
        public static void Quit() { Broadcast("OnApplicationQuit", false); PlayerPrefs.Save(); }

        public static void FillPlaceholders(GameObject root, int depth = 4) => Serial.FillPlaceholders(root, depth);

        // ---- scenes ----
        static void DoLoad(string name)
        {
            if (!builders.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered (Engine.RegisterScene).");
                return;
            }
            loading++;
            try
            {
                foreach (var go in objects.ToArray())
                    if (!go.destroyed && (object)go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
                ProcessDestroys();
                Application.loadedLevelName = name;
                Application.loadedLevel = sceneOrder.IndexOf(name);
                int start = objects.Count;
                deferring++;
                try { build(); }
                catch (Exception e) { LogException(e); }
                finally
                {
                    foreach (var go in objects.Skip(start).ToArray())
                        if (!go.destroyed && (object)go.transform.parent == null) Serial.FillPlaceholders(go, 4);
                    EndDefer();
                }
                if (!firstLoad) Broadcast("OnLevelWasLoaded", false, Application.loadedLevel);
                firstLoad = false;
                ProcessDestroys();
            }
            finally { loading--; }
        }

        // ---- lifecycle ----
        internal static void EndDefer()
        {
            if (--deferring > 0) return;
            var list = pendingAwake.ToArray();
            pendingAwake.Clear();
            foreach (var mb in list) mb.deferred = false;
            foreach (var mb in list) Refresh(mb);
        }

        internal static void Added(Component c)
        {
            if (c.gameObject.isAsset) return;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                if (deferring > 0) { mb.deferred = true; pendingAwake.Add(mb); }
                else Refresh(mb);
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb) Refresh(mb);
            foreach (var t in go.transform.children.ToArray()) RefreshTree(t.gameObject);
        }

        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.deferred || mb.gameObject == null || mb.gameObject.isAsset) return;
            bool active = mb.gameObject.activeInHierarchy;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.destroyed) return;
                active = mb.gameObject.activeInHierarchy;
            }
            bool on = active && mb.enabled;
            if (on && !mb.onEnabled)
            {
                mb.onEnabled = true;
                if (!mb.started && !mb.startQueued) { mb.startQueued = true; pendingStart.Add(mb); }
                Call(mb, "OnEnable");
            }
            else if (!on && mb.onEnabled)
            {
                mb.onEnabled = false;
                Call(mb, "OnDisable");
            }
            if (!active && !mb.destroyed) mb.StopAllCoroutines();
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var list = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var mb in list)
                {
                    mb.startQueued = false;
                    if (mb.destroyed || mb.started || !mb.onEnabled) continue;
                    mb.started = true;
                    if (Call(mb, "Start") is System.Collections.IEnumerator e) mb.StartCoroutine(e);
                }
            }
        }

        internal static void Broadcast(string method, bool startedOnly, params object[] args)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && mb.onEnabled && (mb.started || !startedOnly)) Call(mb, method, args);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float t)
        {
            if (!destroyQueue.Any(d => ReferenceEquals(d.obj, obj))) destroyQueue.Add((obj, Time.timeAsDouble + t));
        }

        /// <summary>Destroys what is due: Destroy(obj) at the end of the frame, Destroy(obj, t) once t seconds have passed.</summary>
        static void ProcessDestroys()
        {
            var due = destroyQueue.Where(d => d.at <= Time.timeAsDouble + 1e-6).ToList();
            destroyQueue.RemoveAll(d => due.Any(x => ReferenceEquals(x.obj, d.obj)));
            foreach (var d in due) DestroyNow(d.obj);
            components.RemoveAll(c => c.destroyed);
            objects.RemoveAll(g => g.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    var tree = new List<GameObject>();
                    Collect(go, tree);
                    foreach (var g in tree)
                        foreach (var c in g.components.ToArray())
                            if (c is MonoBehaviour mb && mb.onEnabled && !mb.destroyed) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                    foreach (var g in tree)
                    {
                        foreach (var c in g.components.ToArray()) DestroyComponent(c);
                        g.destroyed = true;
                    }
                    go.transform.parent?.children.RemoveRef(go.transform);
                    break;
                case Transform tr:
                    Debug.LogError("Can't destroy Transform component of '" + tr.name + "'. Destroy the game object instead.");
                    break;
                case Component comp:
                    if (comp is MonoBehaviour m && m.onEnabled) { m.onEnabled = false; Call(m, "OnDisable"); }
                    DestroyComponent(comp);
                    comp.gameObject.components.RemoveRef(comp);
                    break;
                default:
                    if (obj is ScriptableObject) { Call(obj, "OnDisable"); Call(obj, "OnDestroy"); scriptables.RemoveRef((ScriptableObject)obj); }
                    obj.destroyed = true;
                    break;
            }
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var t in go.transform.children) Collect(t.gameObject, into);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                mb.CancelInvoke();
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        // ---- queries ----
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var g in objects) if (!g.destroyed && type.IsInstanceOfType(g) && (includeInactive || g.activeInHierarchy)) yield return g;
            foreach (var c in components.ToArray())
                if (!c.destroyed && type.IsInstanceOfType(c) && (includeInactive || c.gameObject.activeInHierarchy)) yield return c;
            foreach (var s in scriptables.ToArray()) if (!s.destroyed && type.IsInstanceOfType(s)) yield return s;
        }

        /// <summary>An array whose element type is the requested one, as Unity returns (so "as T[]" works).</summary>
        internal static Array Typed<T>(IEnumerable<T> items, Type type)
        {
            var list = items.ToList();
            var arr = Array.CreateInstance(type.IsValueType ? typeof(T) : type, list.Count);
            for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
            return arr;
        }

        /// <summary>List.Remove by reference: Object.Equals holds every destroyed object equal to null.</summary>
        internal static void RemoveRef<T>(this List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        // ---- calling game code by name ----
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo[] Methods(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                foreach (var m in t.GetMethods(AnyInstance))
                    if (m.Name == name && !m.IsGenericMethodDefinition && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
            return methodCache[(type, name)] = list.ToArray();
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> pickCache = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo Pick(Type type, string name, int argc)
        {
            if (pickCache.TryGetValue((type, name, argc), out var m)) return m;
            var all = Methods(type, name);
            return pickCache[(type, name, argc)] = all.FirstOrDefault(x => x.GetParameters().Length == argc) ?? all.FirstOrDefault(x => x.GetParameters().Length <= 1);
        }

        /// <summary>Calls a lifecycle method by name if the type has one; exceptions are logged.</summary>
        internal static object Call(object target, string name, params object[] args)
        {
            var m = Pick(target.GetType(), name, args.Length);
            if (m == null) return null;
            return Invoke(m, target, args);
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            var ps = m.GetParameters();
            object[] a = ps.Length == 0 ? null : ps.Select((p, i) => i < args.Length ? args[i] : (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)).ToArray();
            try { return m.Invoke(target, a); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); return null; }
        }

        /// <summary>SendMessage: true when the object has a method of that name.</summary>
        internal static bool CallMessage(MonoBehaviour mb, string name, object value)
        {
            var m = Pick(mb.GetType(), name, value == null ? 0 : 1);
            if (m == null) return false;
            Invoke(m, mb, value == null ? Array.Empty<object>() : new[] { value });
            return true;
        }

        internal static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        static void Try(Action a) { try { a(); } catch (Exception e) { LogException(e); } }

        // ---- coroutines ----
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!Object.Alive(co.owner)) { co.Stop(); continue; }
                if (co.Ready(endOfFrame)) co.Step();
            }
        }
    }
}
