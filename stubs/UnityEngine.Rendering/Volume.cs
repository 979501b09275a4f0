// Stand-in for Unity's render pipeline core (UnityEngine.Rendering): volume profiles holding post-processing overrides as plain values.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }

    public class VolumeParameter<T>
    {
        public T value;
        public bool overrideState;
        public VolumeParameter(T value, bool overrideState = false) { this.value = value; this.overrideState = overrideState; }
    }
    /// <summary>
    /// min and max are ignored, unlike Unity, which clamps the value into them; MinFloatParameter
    /// likewise drops its minimum.
    /// </summary>
    public class ClampedFloatParameter : VolumeParameter<float> { public ClampedFloatParameter(float v, float min, float max, bool o = false) : base(v, o) { } }
    public class MinFloatParameter : VolumeParameter<float> { public MinFloatParameter(float v, float min, bool o = false) : base(v, o) { } }
    public class FloatParameter : VolumeParameter<float> { public FloatParameter(float v, bool o = false) : base(v, o) { } }
    public class ColorParameter : VolumeParameter<Color> { public ColorParameter(Color v, bool o = false) : base(v, o) { } }

    public abstract class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();
        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.Find(c => c is T) as T;
            return component != null;
        }
        /// <summary>
        /// overrides is ignored and a duplicate type is added, unlike Unity, which marks every
        /// parameter overridden for true and throws on a duplicate.
        /// </summary>
        public T Add<T>(bool overrides = false) where T : VolumeComponent, new()
        {
            var c = new T();
            components.Add(c);
            return c;
        }
    }

    public class Volume : Behaviour
    {
        public VolumeProfile profile { get; set; }
        public float weight { get; set; } = 1f;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class Vignette : VolumeComponent
    {
        public ColorParameter color = new ColorParameter(Color.black);
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }
    public sealed class Bloom : VolumeComponent
    {
        public MinFloatParameter intensity = new MinFloatParameter(0f, 0f);
        public MinFloatParameter threshold = new MinFloatParameter(0.9f, 0f);
    }
    public sealed class ChromaticAberration : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }
    public sealed class ColorAdjustments : VolumeComponent
    {
        public ClampedFloatParameter saturation = new ClampedFloatParameter(0f, -100f, 100f);
    }

    /// <summary>A decal: its fade and size are kept, nothing is drawn.</summary>
    public class DecalProjector : Behaviour
    {
        public float fadeFactor { get; set; } = 1f;
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 pivot { get; set; }
        public Material material { get; set; }
        public uint renderingLayerMask { get; set; } = 1;
    }
}
