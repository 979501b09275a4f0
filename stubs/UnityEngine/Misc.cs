// Stand-in for the Unity engine (UnityEngine): particles, animator, cursor, screen, quality settings, PlayerPrefs (a file under persistentDataPath), Resources (files under Resources/ beside the build) and KeyCode.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Circle = 10 }

    /// <summary>No simulation: it counts as playing from Play until its duration and lifetime have passed (or Stop); the Destroy stop action then removes its object.</summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        private float _startedAt = float.NegativeInfinity;
        private bool _playing;
        internal float duration = 1f, startLifetime = 1f, startSpeed = 5f, startSize = 1f, gravity, rate = 10f;
        internal int maxCount = 1000;
        internal Color startColor = Color.white;
        internal bool looping = true, emissionEnabled = true, playOnAwake = true;
        internal ParticleSystemSimulationSpace simulationSpace;
        internal ParticleSystemStopAction stopAction;
        internal Burst[] bursts = new Burst[0];

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape { get; } = new ShapeModule();
        public SizeOverLifetimeModule sizeOverLifetime { get; } = new SizeOverLifetimeModule();
        public ColorOverLifetimeModule colorOverLifetime { get; } = new ColorOverLifetimeModule();
        public bool isPlaying => _playing && (looping || Time.time - _startedAt < duration + startLifetime);
        public int particleCount { get; private set; }
        public void Play()
        {
            _playing = true;
            _startedAt = Time.time;
            particleCount = 0;
            // All bursts are counted here at once, whatever their time, and particleCount keeps
            // that total (capped at maxParticles) until Clear or Emit. Rate and lifetime never
            // change it, unlike Unity, where the count follows the simulation.
            foreach (var b in bursts) particleCount += Random.Range(b.minCount, b.maxCount + 1);
            particleCount = Mathf.Min(particleCount, maxCount);
            // The Destroy stop action is scheduled here at Play for duration plus lifetime, and
            // Stop does not cancel it. Unity instead destroys the object once the system has
            // stopped and its last particle has died.
            if (!looping && stopAction == ParticleSystemStopAction.Destroy) Object.Destroy(gameObject, duration + startLifetime);
        }
        /// <summary>
        /// withChildren is ignored and child systems are not played, unlike Unity; the Stop
        /// overload below ignores it too.
        /// </summary>
        public void Play(bool withChildren) => Play();
        public void Stop() => _playing = false;
        public void Stop(bool withChildren, ParticleSystemStopBehavior behavior = ParticleSystemStopBehavior.StopEmitting)
        {
            Stop();
            if (behavior == ParticleSystemStopBehavior.StopEmittingAndClear) Clear();
        }
        public void Clear() => particleCount = 0;
        public void Emit(int count) { particleCount += count; if (!_playing) Play(); }

        public struct Burst
        {
            public float time;
            public short minCount, maxCount;
            public Burst(float time, short minCount, short maxCount) { this.time = time; this.minCount = minCount; this.maxCount = maxCount; }
        }
        public struct MinMaxCurve
        {
            public float constant, constantMin, constantMax;
            public AnimationCurve curve;
            public MinMaxCurve(float c) { constant = constantMin = constantMax = c; curve = null; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; constant = max; curve = null; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) { constant = constantMin = constantMax = multiplier; this.curve = curve; }
            public static implicit operator MinMaxCurve(float c) => new MinMaxCurve(c);
        }
        public struct MinMaxGradient
        {
            public Color color;
            public Gradient gradient;
            public MinMaxGradient(Color c) { color = c; gradient = null; }
            public MinMaxGradient(Gradient g) { color = Color.white; gradient = g; }
            public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
            public static implicit operator MinMaxGradient(Gradient g) => new MinMaxGradient(g);
        }
        public struct MainModule
        {
            private readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public float duration { get => _ps.duration; set => _ps.duration = value; }
            public bool loop { get => _ps.looping; set => _ps.looping = value; }
            public bool playOnAwake { get => _ps.playOnAwake; set => _ps.playOnAwake = value; }
            public int maxParticles { get => _ps.maxCount; set => _ps.maxCount = value; }
            /// <summary>
            /// These setters keep only the constant of a curve or gradient, so a range or curve is
            /// dropped and the getter returns one constant. For example, new MinMaxCurve(1, 3) is
            /// stored as 3. Unity keeps the whole curve.
            /// </summary>
            public MinMaxCurve gravityModifier { get => _ps.gravity; set => _ps.gravity = value.constant; }
            public MinMaxCurve startLifetime { get => _ps.startLifetime; set => _ps.startLifetime = value.constant; }
            public MinMaxCurve startSpeed { get => _ps.startSpeed; set => _ps.startSpeed = value.constant; }
            public MinMaxCurve startSize { get => _ps.startSize; set => _ps.startSize = value.constant; }
            public MinMaxGradient startColor { get => _ps.startColor; set => _ps.startColor = value.color; }
            public ParticleSystemSimulationSpace simulationSpace { get => _ps.simulationSpace; set => _ps.simulationSpace = value; }
            public ParticleSystemStopAction stopAction { get => _ps.stopAction; set => _ps.stopAction = value; }
        }
        public struct EmissionModule
        {
            private readonly ParticleSystem _ps;
            internal EmissionModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get => _ps.emissionEnabled; set => _ps.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => _ps.rate; set => _ps.rate = value.constant; }
            public void SetBursts(Burst[] bursts) => _ps.bursts = (Burst[])bursts.Clone();
        }
        public class ShapeModule
        {
            public bool enabled { get; set; }
            public ParticleSystemShapeType shapeType { get; set; }
            public float radius { get; set; } = 1f;
        }
        public class SizeOverLifetimeModule
        {
            public bool enabled { get; set; }
            public MinMaxCurve size { get; set; }
        }
        public class ColorOverLifetimeModule
        {
            public bool enabled { get; set; }
            public MinMaxGradient color { get; set; }
        }
    }

    public class ParticleSystemRenderer : Renderer { }


    /// <summary>Keeps the parameters that the game sets; no animation.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _params = new Dictionary<string, object>();
        public float speed { get; set; } = 1f;
        public void SetFloat(string name, float v) => _params[name] = v;
        /// <summary>
        /// dampTime and deltaTime are ignored and the value is set at once. Unity moves the
        /// parameter toward it over time.
        /// </summary>
        public void SetFloat(string name, float v, float dampTime, float deltaTime) => _params[name] = v;
        public float GetFloat(string name) => _params.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void Play(string state) => _params["state"] = state;
    }

    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        /// <summary>The texture set last; null is the system cursor.</summary>
        public static Texture2D current { get; private set; }
        /// <summary>
        /// The hotspot and mode are ignored.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) => current = texture;
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct Resolution
    {
        public int width, height;
        public RefreshRate refreshRateRatio;
        public override string ToString() => $"{width} x {height} @ {refreshRateRatio.value}Hz";
    }
    public struct RefreshRate
    {
        public uint numerator, denominator;
        public double value => denominator == 0 ? 0 : (double)numerator / denominator;
    }

    /// <summary>A 1920×1080 window with a few modes to pick from.</summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        /// <summary>
        /// A fixed list of three 60 Hz modes, not the display's own list as in Unity.
        /// </summary>
        public static Resolution[] resolutions { get; } = { Make(1280, 720), Make(1600, 900), Make(1920, 1080) };
        private static Resolution Make(int w, int h) => new Resolution { width = w, height = h, refreshRateRatio = new RefreshRate { numerator = 60, denominator = 1 } };
        /// <summary>
        /// The new size shows in width and height at once. Unity applies a resolution change only
        /// when the current frame has finished.
        /// </summary>
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; }
        public static void SetResolution(int w, int h, bool fullscreen) => SetResolution(w, h, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
        /// <summary>Host side: a new run opens the default window.</summary>
        internal static void Reset() => SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
    }

    public static class QualitySettings
    {
        private static int _level = 2;
        /// <summary>
        /// Fixed names with High as the start level, not the levels set in the project as in Unity.
        /// </summary>
        public static string[] names { get; } = { "Low", "Medium", "High" };
        public static int vSyncCount { get; set; } = 1;
        public static int GetQualityLevel() => _level;
        public static void SetQualityLevel(int index) => _level = Mathf.Clamp(index, 0, names.Length - 1);
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => SetQualityLevel(index);
        /// <summary>Host side: a new run starts from the default level and vsync.</summary>
        internal static void Reset() { _level = 2; vSyncCount = 1; }
    }

    /// <summary>Saved as key=value lines in PlayerPrefs.txt under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0) _values[line.Substring(0, eq)] = line.Substring(eq + 1);
                    }
                return _values;
            }
        }

        /// <summary>Host side: forget the cache so the next read comes from the file again.</summary>
        public static void Reload() => _values = null;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void SetFloat(string key, float v) => Values[key] = v.ToString("R", CultureInfo.InvariantCulture);
        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out var s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : defaultValue;
        public static void SetInt(string key, int v) => Values[key] = v.ToString(CultureInfo.InvariantCulture);
        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : defaultValue;
        public static void Save() => File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "=" + kv.Value));
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    /// <summary>Reads the files under Resources/ beside the build (the project's Resources/ copied there), by path without extension.</summary>
    public static class Resources
    {
        /// <summary>Where the files are read from; the host may point it elsewhere.</summary>
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        private static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        /// <summary>Host side: an asset made in code (a prefab, blank placeholder art) served under a path.</summary>
        public static void Add(string path, Object asset) => Assets[path] = asset;

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (Assets.TryGetValue(path, out var made) && made && type.IsInstanceOfType(made)) return made;
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault();
            if (file == null) return null;
            string name = Path.GetFileName(path);
            if (type == typeof(TextAsset)) return new TextAsset(File.ReadAllText(file)) { name = name };
            if (type == typeof(UIElements.StyleSheet))
            {
                var sheet = UIElements.StyleSheet.FromUss(File.ReadAllText(file));
                sheet.name = name;
                return sheet;
            }
            if (type == typeof(UIElements.VisualTreeAsset))
            {
                var asset = UIElements.VisualTreeAsset.FromUxml(File.ReadAllText(file));
                asset.name = name;
                return asset;
            }
            // Any other type, such as a texture, gives null here even when its file exists, unlike
            // Unity, which would load it.
            return null;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2
    }
}

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs. Unity's CreateInstance also calls Awake and OnEnable on the
        /// new object and does not need a parameterless constructor.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }
}
