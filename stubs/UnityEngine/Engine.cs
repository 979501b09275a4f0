// Stand-in for the Unity engine (UnityEngine): the player loop that the host drives frame by frame, with Time, Debug, Application and RuntimeInitializeOnLoadMethod.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The host side of the stand-in: the program that stands for the Unity player registers its
    /// scene builders, starts, and then runs frames with a fixed step of its choice.
    /// </summary>
    public static class Engine
    {
        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<(Object obj, float at)> PendingDestroys = new List<(Object, float)>();
        private static readonly List<Action> SceneBuilders = new List<Action>();
        private static List<Component> _pendingAwake;
        private static int? _pendingSceneLoad;
        private static float _fixedAccumulator;

        /// <summary>Set when the game calls Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }
        internal static int ActiveSceneIndex { get; private set; }

        public static void RegisterScene(Action builder) => SceneBuilders.Add(builder);

        /// <summary>A prefab asset: an object outside the scene whose components never run until instantiated.</summary>
        public static GameObject CreatePrefab(string name) => new GameObject(name) { isAsset = true };

        /// <summary>Clears every object, the scenes and the clock: a fresh player for the next start.</summary>
        public static void Reset()
        {
            foreach (var go in Objects.ToList()) if (go.transform.parent == null) DestroyNow(go);
            Objects.Clear();
            PendingDestroys.Clear();
            SceneBuilders.Clear();
            _pendingSceneLoad = null;
            _fixedAccumulator = 0;
            QuitRequested = false;
            Time.ResetClock();
            Random.Reset();
            PlayerPrefs.Reload();
            Screen.Reset();
            QualitySettings.Reset();
            SceneManager.ClearHandlers();
        }

        /// <summary>Starts the player: SubsystemRegistration hooks, scene 0, AfterSceneLoad hooks.</summary>
        public static void Start()
        {
            // In this stub, AfterAssembliesLoaded and BeforeSplashScreen methods never run; Unity
            // calls them between SubsystemRegistration and BeforeSceneLoad.
            RunInitializeMethods(RuntimeInitializeLoadType.SubsystemRegistration);
            RunInitializeMethods(RuntimeInitializeLoadType.BeforeSceneLoad);
            LoadSceneNow(0);
            RunInitializeMethods(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        /// <summary>One frame: input, fixed steps with triggers, Update, coroutines, LateUpdate, UI, destroys.</summary>
        public static void Frame(float dt)
        {
            Time.Advance(dt);
            InputSystem.InputSystem.Update();
            RunStarts();

            _fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            while (Time.fixedDeltaTime > 0 && _fixedAccumulator >= Time.fixedDeltaTime)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.BeginFixedStep();
                ForEachBehaviour("FixedUpdate");
                Physics.SimulateTriggers();
                Time.EndFixedStep(frameDelta);
            }

            RunStarts();
            ForEachBehaviour("Update");
            foreach (var agent in SceneObjects().SelectMany(g => g.components.OfType<AI.NavMeshAgent>()).ToList())
                if (agent.isActiveAndEnabled) agent.Step();
            foreach (var mb in Behaviours().ToList())
                foreach (var co in mb.coroutines.ToList())
                    if (!co.Done && mb.gameObject.activeInHierarchy && Ready(co)) StepCoroutine(co);
            ForEachBehaviour("LateUpdate");
            UIElements.UIToolkitHost.Tick();
            ProcessDestroys();
            if (_pendingSceneLoad is int index) { _pendingSceneLoad = null; LoadSceneNow(index); }
        }

        internal static void RequestSceneLoad(int index) => _pendingSceneLoad = index;

        private static void LoadSceneNow(int index)
        {
            foreach (var go in Objects.ToList())
                if (go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
            ActiveSceneIndex = index;
            _pendingAwake = new List<Component>();
            try
            {
                // An index with no builder still clears the scene and raises sceneLoaded, leaving
                // an empty scene. Unity refuses to load a build index that is not in the build
                // settings, logs an error and keeps the current scene.
                if (index < SceneBuilders.Count) SceneBuilders[index]();
            }
            finally
            {
                var pending = _pendingAwake;
                _pendingAwake = null;
                foreach (var c in pending) if (c.gameObject.activeInHierarchy && c.gameObject.InScene) Wake(c);
            }
            SceneManager.RaiseSceneLoaded(new Scene(index), LoadSceneMode.Single);
        }

        internal static IEnumerable<GameObject> SceneObjects() => Objects.Where(g => !g.destroyed && g.InScene).ToList();

        private static IEnumerable<MonoBehaviour> Behaviours() =>
            SceneObjects().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList());

        internal static void Register(GameObject go, bool instantiated)
        {
            if (!instantiated) { Objects.Add(go); return; }
            Objects.AddRange(Hierarchy(go));
            if (!go.InScene) return;
            foreach (var c in Hierarchy(go).SelectMany(g => g.components.ToList()))
                if (c.gameObject.activeInHierarchy) WakeOrDefer(c);
        }

        private static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform)
                foreach (var g in Hierarchy(child.gameObject)) yield return g;
        }

        internal static void ComponentAdded(Component c)
        {
            if (!c.gameObject.InScene || !Objects.Contains(c.gameObject)) return;
            if (c.gameObject.activeInHierarchy || _pendingAwake != null) WakeOrDefer(c);
        }

        private static void WakeOrDefer(Component c)
        {
            if (_pendingAwake != null) _pendingAwake.Add(c);
            else Wake(c);
        }

        private static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed) Call(mb, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (!go.InScene || _pendingAwake != null || !Objects.Contains(go)) return;
            foreach (var g in Hierarchy(go).ToList())
            {
                if (g != go && !g.activeSelf) continue;
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (nowActive) Wake(mb);
                    else if (mb.awoken)
                    {
                        if (mb.enabled) Call(mb, "OnDisable");
                        mb.StopAllCoroutines();
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (!(b is MonoBehaviour mb) || !b.gameObject.InScene || !b.gameObject.activeInHierarchy || _pendingAwake != null) return;
            if (!mb.awoken) { Wake(mb); return; }
            Call(mb, enabled ? "OnEnable" : "OnDisable");
        }

        private static void RunStarts()
        {
            foreach (var mb in Behaviours())
            {
                if (mb.started || !mb.awoken || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                object result = Call(mb, "Start");
                if (result is IEnumerator routine && mb.isActiveAndEnabled) mb.StartCoroutine(routine);
            }
        }

        private static void ForEachBehaviour(string message)
        {
            foreach (var mb in Behaviours())
                if (mb.started && mb.isActiveAndEnabled) Call(mb, message);
        }

        internal static void SendMessage(GameObject go, string method, object arg)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                if (mb.isActiveAndEnabled || method.StartsWith("OnTrigger")) Call(mb, method, arg);
        }

        private static readonly Dictionary<(Type, string), MethodInfo> MethodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static object Call(MonoBehaviour mb, string method, object arg = null)
        {
            MethodInfo m;
            lock (MethodCache)
            {
                if (!MethodCache.TryGetValue((mb.GetType(), method), out m))
                {
                    for (Type t = mb.GetType(); t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                        m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
                    MethodCache[(mb.GetType(), method)] = m;
                }
            }
            if (m == null || mb.destroyed) return null;
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static bool Ready(Coroutine co)
        {
            switch (co.Waiting)
            {
                case null: return true;
                case Coroutine other: return other.Done;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case WaitForSeconds _: return Time.time >= co.WaitUntilTime;
                // A yielded object of any other type resumes at the next coroutine pass after
                // Update. In Unity, WaitForFixedUpdate resumes after FixedUpdate and
                // WaitForEndOfFrame after rendering.
                default: return true;
            }
        }

        internal static void StepCoroutine(Coroutine co)
        {
            co.Waiting = null;
            while (co.Stack.Count > 0 && !co.Done)
            {
                IEnumerator top = co.Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    co.Stack.Clear();
                }
                if (!more)
                {
                    if (co.Stack.Count > 0) co.Stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    co.Stack.Push(nested);
                    continue;
                }
                co.Waiting = current;
                if (current is WaitForSeconds w) co.WaitUntilTime = Time.time + w.Seconds;
                return;
            }
            co.Done = true;
            co.Owner.coroutines.Remove(co);
        }

        internal static void ScheduleDestroy(Object obj, float delay) => PendingDestroys.Add((obj, Time.time + delay));

        private static void ProcessDestroys()
        {
            foreach (var entry in PendingDestroys.ToList())
            {
                if (entry.at > Time.time) continue;
                PendingDestroys.Remove(entry);
                if (entry.obj) DestroyNow(entry.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                    foreach (var c in go.components.ToList()) DestroyComponent(c);
                    go.transform.SetParent(null, false);
                    go.destroyed = true;
                    Objects.Remove(go);
                    break;
                case Transform t:
                    DestroyNow(t.gameObject);
                    break;
                case Component c:
                    DestroyComponent(c);
                    c.gameObject.components.Remove(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb && mb.awoken && c.gameObject.InScene)
            {
                if (mb.isActiveAndEnabled) Call(mb, "OnDisable");
                Call(mb, "OnDestroy");
                mb.StopAllCoroutines();
            }
            c.destroyed = true;
        }

        private static void RunInitializeMethods(RuntimeInitializeLoadType when)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm == typeof(Engine).Assembly || !asm.GetReferencedAssemblies().Any(a => a.Name == typeof(Engine).Assembly.GetName().Name)) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types)
                    foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attr != null && attr.loadType == when) m.Invoke(null, null);
                    }
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333f;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static bool inFixedTimeStep { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // This grows only by the dt the host passes, so it is simulated time; Unity reads the
            // real clock here, which keeps running whether or not frames come.
            realtimeSinceStartup += dt;
            deltaTime = MathF.Min(dt, maximumDeltaTime) * timeScale;
            time += deltaTime;
        }
        internal static void BeginFixedStep()
        {
            inFixedTimeStep = true;
            fixedTime += fixedDeltaTime;
            deltaTime = fixedDeltaTime;
        }
        internal static void EndFixedStep(float frameDelta)
        {
            inFixedTimeStep = false;
            deltaTime = frameDelta;
        }
        internal static void ResetClock()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Application.Emit(LogType.Log, message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Application.Emit(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Application.Emit(LogType.Error, message?.ToString() ?? "Null");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => Application.Emit(LogType.Exception, e.ToString());
        public static void LogException(Exception e, Object context) => LogException(e);
    }

    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, WebGLPlayer }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        /// <summary>Every Debug line; the host prints them.</summary>
        public static event LogCallback logMessageReceived;
        public static bool isPlaying => true;
        /// <summary>
        /// Platform and version are fixed values here, and isPlaying is always true; Unity reports
        /// the running player's platform and the version set for the build.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0";
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("PROTOCOLX14_DATA") ??
                             Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ProtocolX14");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        /// <summary>The stand-in for the browser: prints the address it was asked to open.</summary>
        public static void OpenURL(string url) => Console.WriteLine($"[browser] open {url}");
        public static void Quit() => Engine.QuitRequested = true;
        /// <summary>
        /// This stub ignores the exit code, and Quit only sets QuitRequested for the host to read.
        /// Unity ends the player and uses the code as the process exit code where the platform
        /// allows.
        /// </summary>
        public static void Quit(int exitCode) => Quit();
        /// <summary>
        /// The stack trace argument is always empty here; Unity passes the trace of the logged
        /// call.
        /// </summary>
        internal static void Emit(LogType type, string message) => logMessageReceived?.Invoke(message, "", type);
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute() : this(RuntimeInitializeLoadType.AfterSceneLoad) { }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public Scene(int buildIndex) { this.buildIndex = buildIndex; }
        public int buildIndex { get; }
        /// <summary>
        /// Names are built from the index, so scene 2 is called Scene2; Unity gives the scene
        /// asset's name.
        /// </summary>
        public string name => "Scene" + buildIndex;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => new Scene(Engine.ActiveSceneIndex);
        /// <summary>Loads at the end of the current frame: the scene's objects go, the builder runs again.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestSceneLoad(sceneBuildIndex);
        /// <summary>
        /// This stub ignores the mode: an Additive load still destroys every root object not marked
        /// dontDestroyOnLoad, and sceneLoaded reports Single. Unity keeps the open scenes on an
        /// Additive load.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(sceneBuildIndex);
        internal static void RaiseSceneLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
        internal static void ClearHandlers() => sceneLoaded = null;
    }
}
