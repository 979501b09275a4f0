// Stand-in for the Unity engine (UnityEngine): renderers, materials, lights, lines, particles, meshes, textures and the camera. Property holders with no drawing: the screen of the stand-in is the text of the UI.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
        public static int PropertyToID(string name)
        {
            lock (Ids)
            {
                if (!Ids.TryGetValue(name, out int id)) Ids[name] = id = Ids.Count + 1;
                return id;
            }
        }
        /// <summary>
        /// Unity's Shader.Find returns null for a name it does not know. This stub always returns a
        /// new shader with that name, so a missing shader is never detected.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    /// <summary>Named shader properties, shared by Material and MaterialPropertyBlock.</summary>
    public class ShaderProperties : Object
    {
        internal readonly Dictionary<int, object> Values = new Dictionary<int, object>();
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int id, Color value) => Values[id] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int id) => Values.TryGetValue(id, out var v) && v is Color c ? c : Color.white;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int id, float value) => Values[id] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int id) => Values.TryGetValue(id, out var v) && v is float f ? f : 0f;
    }

    public class MaterialPropertyBlock : ShaderProperties
    {
        public void Clear() => Values.Clear();
    }

    public class Material : ShaderProperties
    {
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.Values) Values[kv.Key] = kv.Value;
        }
        public Color color { get => GetColor("_BaseColor"); set { SetColor("_BaseColor", value); SetColor("_Color", value); } }
    }


    public class Renderer : Component
    {
        private Material[] _shared = { new Material((Shader)null) { name = "Default-Material" } };
        private bool _instanced;
        private MaterialPropertyBlock _block;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => _shared.Length > 0 ? _shared[0] : null; set => _shared = new[] { value }; }
        public Material[] sharedMaterials { get => (Material[])_shared.Clone(); set => _shared = (Material[])value.Clone(); }
        /// <summary>First access gives this renderer its own copies, as the engine does.</summary>
        public Material material
        {
            get { Instance(); return _shared.Length > 0 ? _shared[0] : null; }
            set { _shared = new[] { value }; _instanced = true; }
        }
        public Material[] materials { get { Instance(); return (Material[])_shared.Clone(); } set { _shared = (Material[])value.Clone(); _instanced = true; } }
        private void Instance()
        {
            if (_instanced) return;
            _instanced = true;
            for (int i = 0; i < _shared.Length; i++) if (_shared[i] != null) _shared[i] = new Material(_shared[i]);
        }
        public uint renderingLayerMask { get; set; } = 1;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        /// <summary>
        /// Unity computes these bounds from the rendered mesh. This stub always gives a box centred
        /// on the transform whose size is its lossy scale, whatever the mesh is.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
        public void SetPropertyBlock(MaterialPropertyBlock block)
        {
            _block = new MaterialPropertyBlock();
            if (block != null) foreach (var kv in block.Values) _block.Values[kv.Key] = kv.Value;
        }
        /// <summary>
        /// The material index is ignored here, unlike Unity, which keeps a separate block per
        /// material, so every index shares the one block.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock block, int materialIndex) => SetPropertyBlock(block);
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (_block != null) foreach (var kv in _block.Values) dest.Values[kv.Key] = kv.Value;
        }
        /// <summary>
        /// Ignores the index as well, so any index returns the one shared block.
        /// </summary>
        public void GetPropertyBlock(MaterialPropertyBlock dest, int materialIndex) => GetPropertyBlock(dest);
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = Array.Empty<Vector3>();
        public int[] triangles { get; set; } = Array.Empty<int>();
        public Bounds bounds { get; set; }
        public void Clear() { vertices = Array.Empty<Vector3>(); triangles = Array.Empty<int>(); }
        /// <summary>
        /// Empty here, while Unity computes vertex normals from the triangles.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public enum LightType { Spot, Directional, Point, Area, Rectangle = 3, Disc }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public uint renderingLayerMask { get; set; } = 1;
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; private set; } = Array.Empty<GradientColorKey>();
        public GradientAlphaKey[] alphaKeys { get; private set; } = Array.Empty<GradientAlphaKey>();
        public void SetKeys(GradientColorKey[] c, GradientAlphaKey[] a) { colorKeys = c; alphaKeys = a; }
    }
    public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color c, float t) { color = c; time = t; } }
    public struct GradientAlphaKey { public float alpha; public float time; public GradientAlphaKey(float a, float t) { alpha = a; time = t; } }

    public class AnimationCurve
    {
        private readonly List<Keyframe> _keys = new List<Keyframe>();
        public AnimationCurve(params Keyframe[] keys) { _keys.AddRange(keys); _keys.Sort((a, b) => a.time.CompareTo(b.time)); }
        public Keyframe[] keys => _keys.ToArray();
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        private bool _smooth;
        public float Evaluate(float time)
        {
            if (_keys.Count == 0) return 0f;
            if (time <= _keys[0].time) return _keys[0].value;
            for (int i = 1; i < _keys.Count; i++)
            {
                if (time > _keys[i].time) continue;
                float t = Mathf.InverseLerp(_keys[i - 1].time, _keys[i].time, time);
                if (_smooth) t = Mathf.SmoothStep(0f, 1f, t);
                // Unity interpolates between keys along Hermite curves shaped by each key's
                // tangents. This stub blends key values in a straight line (or a smoothstep when
                // _smooth is set), so its results differ from Unity's except on curves whose
                // tangents make them straight, such as those from Linear.
                return Mathf.LerpUnclamped(_keys[i - 1].value, _keys[i].value, t);
            }
            return _keys[_keys.Count - 1].value;
        }
    }
    public struct Keyframe { public float time, value; public Keyframe(float t, float v) { time = t; value = v; } }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[2];
        public int positionCount { get => _positions.Length; set => Array.Resize(ref _positions, value); }
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Gradient colorGradient { get; set; } = new Gradient();
        public void SetPosition(int index, Vector3 p) => _positions[index] = p;
        public Vector3 GetPosition(int index) => _positions[index];
    }


    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

    /// <summary>Blank placeholder art: a texture of the given size with its pixels in memory.</summary>
    public class Texture2D : Texture
    {
        private Color[] _pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; _pixels = new Color[width * height]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public void SetPixel(int x, int y, Color c) => _pixels[y * width + x] = c;
        /// <summary>
        /// Unity's GetPixel clamps or repeats out-of-range coordinates according to the wrap mode.
        /// Here an x outside 0..width-1 reads a pixel on another row or throws, and an out-of-range
        /// y throws.
        /// </summary>
        public Color GetPixel(int x, int y) => _pixels[y * width + x];
        public void Apply() { }
    }


    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot argument is dropped, while Unity's Sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class Font : Object { }


    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsByType<Camera>(FindObjectsSortMode.None) is var all && all.Length > 0
            ? Array.Find(all, c => c.CompareTag("MainCamera")) ?? null
            : null;
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; }
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The ray from the camera through a screen pixel (origin bottom left), perspective or orthographic.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float nx = pos.x / Screen.width * 2f - 1f, ny = pos.y / Screen.height * 2f - 1f;
            Transform t = transform;
            if (orthographic)
            {
                Vector3 origin = t.position + t.right * (nx * orthographicSize * aspect) + t.up * (ny * orthographicSize);
                return new Ray(origin, t.forward);
            }
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 dir = t.forward + t.right * (nx * tan * aspect) + t.up * (ny * tan);
            return new Ray(t.position, dir);
        }

        /// <summary>Screen pixel of a world point (z: distance along the view).</summary>
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Transform t = transform;
            Vector3 local = t.InverseTransformDirection(world - t.position);
            float nx, ny;
            if (orthographic) { nx = local.x / (orthographicSize * aspect); ny = local.y / orthographicSize; }
            else
            {
                float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                float z = Mathf.Abs(local.z) < 1e-5f ? 1e-5f : local.z;
                nx = local.x / (z * tan * aspect); ny = local.y / (z * tan);
            }
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, local.z);
        }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }
}
