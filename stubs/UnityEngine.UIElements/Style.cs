// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements): inline style (IStyle), the Style* value types, Length, and resolvedStyle.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace UnityEngine.UIElements
{
    public enum StyleKeyword { Undefined, Null, Auto, None, Initial }
    public enum LengthUnit { Pixel, Percent }
    public enum DisplayStyle { Flex, None }
    public enum Visibility { Visible, Hidden }
    public enum Align { Auto, FlexStart, Center, FlexEnd, Stretch }
    public enum Position { Relative, Absolute }

    public struct Length : IEquatable<Length>
    {
        public float value { get; set; }
        public LengthUnit unit { get; set; }
        public Length(float value) : this(value, LengthUnit.Pixel) { }
        public Length(float value, LengthUnit unit) { this.value = value; this.unit = unit; }
        public static Length Percent(float value) => new Length(value, LengthUnit.Percent);
        public static implicit operator Length(float value) => new Length(value);
        public bool Equals(Length other) => value == other.value && unit == other.unit;
        public override bool Equals(object obj) => obj is Length l && Equals(l);
        public override int GetHashCode() => value.GetHashCode() ^ (int)unit;
        public static bool operator ==(Length a, Length b) => a.Equals(b);
        public static bool operator !=(Length a, Length b) => !a.Equals(b);
        public override string ToString() => unit == LengthUnit.Percent
            ? value.ToString(CultureInfo.InvariantCulture) + "%"
            : value.ToString(CultureInfo.InvariantCulture) + "px";
    }

    public struct StyleLength : IEquatable<StyleLength>
    {
        public Length value { get; set; }
        public StyleKeyword keyword { get; set; }
        public StyleLength(float v) : this(new Length(v)) { }
        public StyleLength(Length v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleLength(StyleKeyword keyword) { value = default; this.keyword = keyword; }
        public static implicit operator StyleLength(float v) => new StyleLength(v);
        public static implicit operator StyleLength(Length v) => new StyleLength(v);
        public static implicit operator StyleLength(StyleKeyword k) => new StyleLength(k);
        public bool Equals(StyleLength o) => keyword == o.keyword && value == o.value;
        public override bool Equals(object obj) => obj is StyleLength o && Equals(o);
        public override int GetHashCode() => value.GetHashCode() ^ (int)keyword;
        public static bool operator ==(StyleLength a, StyleLength b) => a.Equals(b);
        public static bool operator !=(StyleLength a, StyleLength b) => !a.Equals(b);
        public override string ToString() => keyword == StyleKeyword.Undefined ? value.ToString() : keyword.ToString();
    }

    public struct StyleFloat : IEquatable<StyleFloat>
    {
        public float value { get; set; }
        public StyleKeyword keyword { get; set; }
        public StyleFloat(float v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleFloat(StyleKeyword keyword) { value = 0f; this.keyword = keyword; }
        public static implicit operator StyleFloat(float v) => new StyleFloat(v);
        public static implicit operator StyleFloat(StyleKeyword k) => new StyleFloat(k);
        public bool Equals(StyleFloat o) => keyword == o.keyword && value == o.value;
        public override bool Equals(object obj) => obj is StyleFloat o && Equals(o);
        public override int GetHashCode() => value.GetHashCode() ^ (int)keyword;
        public static bool operator ==(StyleFloat a, StyleFloat b) => a.Equals(b);
        public static bool operator !=(StyleFloat a, StyleFloat b) => !a.Equals(b);
        public override string ToString() => keyword == StyleKeyword.Undefined ? value.ToString(CultureInfo.InvariantCulture) : keyword.ToString();
    }

    public struct StyleColor : IEquatable<StyleColor>
    {
        public Color value { get; set; }
        public StyleKeyword keyword { get; set; }
        public StyleColor(Color v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleColor(StyleKeyword keyword) { value = default; this.keyword = keyword; }
        public static implicit operator StyleColor(Color v) => new StyleColor(v);
        public static implicit operator StyleColor(StyleKeyword k) => new StyleColor(k);
        public bool Equals(StyleColor o) => keyword == o.keyword && value == o.value;
        public override bool Equals(object obj) => obj is StyleColor o && Equals(o);
        public override int GetHashCode() => value.GetHashCode() ^ (int)keyword;
        public static bool operator ==(StyleColor a, StyleColor b) => a.Equals(b);
        public static bool operator !=(StyleColor a, StyleColor b) => !a.Equals(b);
        public override string ToString() => keyword == StyleKeyword.Undefined ? value.ToString() : keyword.ToString();
    }

    public struct StyleEnum<T> : IEquatable<StyleEnum<T>> where T : struct, IConvertible
    {
        public T value { get; set; }
        public StyleKeyword keyword { get; set; }
        public StyleEnum(T v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleEnum(StyleKeyword keyword) { value = default; this.keyword = keyword; }
        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);
        public static implicit operator StyleEnum<T>(StyleKeyword k) => new StyleEnum<T>(k);
        public bool Equals(StyleEnum<T> o) => keyword == o.keyword && EqualityComparer<T>.Default.Equals(value, o.value);
        public override bool Equals(object obj) => obj is StyleEnum<T> o && Equals(o);
        public override int GetHashCode() => value.GetHashCode() ^ (int)keyword;
        public static bool operator ==(StyleEnum<T> a, StyleEnum<T> b) => a.Equals(b);
        public static bool operator !=(StyleEnum<T> a, StyleEnum<T> b) => !a.Equals(b);
        public override string ToString() => keyword == StyleKeyword.Undefined ? value.ToString() : keyword.ToString();
    }

    /// <summary>Width divided by height.</summary>
    public struct Ratio : IEquatable<Ratio>
    {
        public float value { get; set; }
        public Ratio(float value) { this.value = value; }
        public static implicit operator Ratio(float v) => new Ratio(v);
        public static implicit operator float(Ratio r) => r.value;
        public bool Equals(Ratio o) => value == o.value;
        public override bool Equals(object obj) => obj is Ratio o && Equals(o);
        public override int GetHashCode() => value.GetHashCode();
    }

    public struct StyleRatio : IEquatable<StyleRatio>
    {
        public Ratio value { get; set; }
        public StyleKeyword keyword { get; set; }
        public StyleRatio(Ratio v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleRatio(StyleKeyword keyword) { value = default; this.keyword = keyword; }
        public static implicit operator StyleRatio(Ratio v) => new StyleRatio(v);
        public static implicit operator StyleRatio(float v) => new StyleRatio(new Ratio(v));
        public static implicit operator StyleRatio(StyleKeyword k) => new StyleRatio(k);
        public bool Equals(StyleRatio o) => keyword == o.keyword && value.Equals(o.value);
        public override bool Equals(object obj) => obj is StyleRatio o && Equals(o);
        public override int GetHashCode() => value.GetHashCode() ^ (int)keyword;
        public static bool operator ==(StyleRatio a, StyleRatio b) => a.Equals(b);
        public static bool operator !=(StyleRatio a, StyleRatio b) => !a.Equals(b);
    }

    /// <summary>The inline style of an element. A property never set reads as keyword Null.</summary>
    public interface IStyle
    {
        StyleEnum<DisplayStyle> display { get; set; }
        StyleEnum<Visibility> visibility { get; set; }
        StyleFloat opacity { get; set; }
        StyleEnum<Position> position { get; set; }
        StyleLength width { get; set; }
        StyleLength height { get; set; }
        StyleLength left { get; set; }
        StyleLength top { get; set; }
        StyleLength right { get; set; }
        StyleLength bottom { get; set; }
        StyleLength marginLeft { get; set; }
        StyleLength marginTop { get; set; }
        StyleLength marginRight { get; set; }
        StyleLength marginBottom { get; set; }
        StyleLength fontSize { get; set; }
        StyleColor color { get; set; }
        StyleColor backgroundColor { get; set; }
        StyleColor borderTopColor { get; set; }
        StyleColor unityBackgroundImageTintColor { get; set; }
        StyleEnum<Align> alignSelf { get; set; }
        StyleRatio aspectRatio { get; set; }
    }

    /// <summary>The values in effect: inline style first, then matching style sheet rules, then defaults.</summary>
    public interface IResolvedStyle
    {
        DisplayStyle display { get; }
        Visibility visibility { get; }
        float opacity { get; }
        Position position { get; }
        float width { get; }
        float height { get; }
        float left { get; }
        float top { get; }
        float fontSize { get; }
        Color color { get; }
        Color backgroundColor { get; }
        Align alignSelf { get; }
    }

    internal sealed class InlineStyle : IStyle
    {
        private readonly VisualElement _owner;
        // Property name (as in IStyle) -> value struct; absent means keyword Null.
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal InlineStyle(VisualElement owner) { _owner = owner; }

        private T Get<T>(string prop, T nullValue) => values.TryGetValue(prop, out var v) ? (T)v : nullValue;

        private void Set<T>(string prop, T value, StyleKeyword keyword)
        {
            if (keyword == StyleKeyword.Null) values.Remove(prop);
            else values[prop] = value;
        }

        private StyleLength L(string p) => Get(p, new StyleLength(StyleKeyword.Null));
        private void L(string p, StyleLength v) => Set(p, v, v.keyword);
        private StyleColor C(string p) => Get(p, new StyleColor(StyleKeyword.Null));
        private void C(string p, StyleColor v) => Set(p, v, v.keyword);

        public StyleEnum<DisplayStyle> display { get => Get("display", new StyleEnum<DisplayStyle>(StyleKeyword.Null)); set => Set("display", value, value.keyword); }
        public StyleEnum<Visibility> visibility { get => Get("visibility", new StyleEnum<Visibility>(StyleKeyword.Null)); set => Set("visibility", value, value.keyword); }
        public StyleFloat opacity { get => Get("opacity", new StyleFloat(StyleKeyword.Null)); set => Set("opacity", value, value.keyword); }
        public StyleEnum<Position> position { get => Get("position", new StyleEnum<Position>(StyleKeyword.Null)); set => Set("position", value, value.keyword); }
        public StyleLength width { get => L("width"); set => L("width", value); }
        public StyleLength height { get => L("height"); set => L("height", value); }
        public StyleLength left { get => L("left"); set => L("left", value); }
        public StyleLength top { get => L("top"); set => L("top", value); }
        public StyleLength right { get => L("right"); set => L("right", value); }
        public StyleLength bottom { get => L("bottom"); set => L("bottom", value); }
        public StyleLength marginLeft { get => L("marginLeft"); set => L("marginLeft", value); }
        public StyleLength marginTop { get => L("marginTop"); set => L("marginTop", value); }
        public StyleLength marginRight { get => L("marginRight"); set => L("marginRight", value); }
        public StyleLength marginBottom { get => L("marginBottom"); set => L("marginBottom", value); }
        public StyleLength fontSize { get => L("fontSize"); set => L("fontSize", value); }
        public StyleColor color { get => C("color"); set => C("color", value); }
        public StyleColor backgroundColor { get => C("backgroundColor"); set => C("backgroundColor", value); }
        public StyleColor borderTopColor { get => C("borderTopColor"); set => C("borderTopColor", value); }
        public StyleColor unityBackgroundImageTintColor { get => C("unityBackgroundImageTintColor"); set => C("unityBackgroundImageTintColor", value); }
        public StyleEnum<Align> alignSelf { get => Get("alignSelf", new StyleEnum<Align>(StyleKeyword.Null)); set => Set("alignSelf", value, value.keyword); }
        public StyleRatio aspectRatio { get => Get("aspectRatio", new StyleRatio(StyleKeyword.Null)); set => Set("aspectRatio", value, value.keyword); }

        /// <summary>Applies one USS declaration (e.g. from a UXML style="..." attribute).</summary>
        internal void SetFromUss(string cssName, string text)
        {
            var prop = StyleResolver.PropertyFromCss(cssName);
            // Declarations of properties missing from CssToProp, such as padding or flex
            // properties, are dropped here, though Unity's USS supports them.
            if (prop == null) return;
            var parsed = StyleResolver.ParseValue(prop, text);
            if (parsed != null) values[prop] = parsed;
        }
    }

    internal sealed class ResolvedStyle : IResolvedStyle
    {
        private readonly VisualElement _e;
        internal ResolvedStyle(VisualElement e) { _e = e; }
        public DisplayStyle display => StyleResolver.Enum(_e, "display", DisplayStyle.Flex);
        public Visibility visibility => StyleResolver.Enum(_e, "visibility", Visibility.Visible);
        public float opacity => StyleResolver.Float(_e, "opacity", 1f);
        public Position position => StyleResolver.Enum(_e, "position", Position.Relative);
        public float width => _e.layout.width;
        public float height => _e.layout.height;
        public float left => _e.layout.x;
        public float top => _e.layout.y;
        public float fontSize
        {
            get
            {
                // Font size is inherited from the parent when not set on the element.
                for (var e = _e; e != null; e = e.parent)
                {
                    var l = StyleResolver.LengthOf(e, "fontSize");
                    if (l != null) return l.Value.value;
                }
                return 12f;
            }
        }
        public Color color
        {
            get
            {
                // Text colour is inherited from the parent when not set on the element.
                for (var e = _e; e != null; e = e.parent)
                {
                    var c = StyleResolver.ColorOf(e, "color");
                    if (c != null) return c.Value;
                }
                return Color.black;
            }
        }
        public Color backgroundColor => StyleResolver.ColorOf(_e, "backgroundColor") ?? new Color(0f, 0f, 0f, 0f);
        public Align alignSelf => StyleResolver.Enum(_e, "alignSelf", Align.Auto);
    }

    /// <summary>Looks up a property: inline value, else the most specific matching style sheet rule, else nothing.</summary>
    internal static class StyleResolver
    {
        private static readonly Dictionary<string, string> CssToProp = new Dictionary<string, string>
        {
            ["display"] = "display", ["visibility"] = "visibility", ["opacity"] = "opacity", ["position"] = "position",
            ["width"] = "width", ["height"] = "height", ["left"] = "left", ["top"] = "top",
            ["right"] = "right", ["bottom"] = "bottom", ["margin-left"] = "marginLeft", ["margin-top"] = "marginTop",
            ["margin-right"] = "marginRight", ["margin-bottom"] = "marginBottom", ["font-size"] = "fontSize",
            ["color"] = "color", ["background-color"] = "backgroundColor", ["border-top-color"] = "borderTopColor",
            ["-unity-background-image-tint-color"] = "unityBackgroundImageTintColor", ["align-self"] = "alignSelf",
            ["aspect-ratio"] = "aspectRatio",
        };

        internal static string PropertyFromCss(string css) => CssToProp.TryGetValue(css.Trim().ToLowerInvariant(), out var p) ? p : null;

        /// <summary>The value object for a property, from USS text; null when it cannot be read.</summary>
        internal static object ParseValue(string prop, string text)
        {
            text = text.Trim();
            string lower = text.ToLowerInvariant();
            // No property here takes the initial keyword and only lengths take auto, so such
            // declarations give null and are dropped, while Unity's USS allows initial for every
            // property.
            switch (prop)
            {
                case "display":
                    return lower == "none" ? new StyleEnum<DisplayStyle>(DisplayStyle.None)
                         : lower == "flex" ? new StyleEnum<DisplayStyle>(DisplayStyle.Flex) : (object)null;
                case "visibility":
                    return lower == "hidden" ? new StyleEnum<Visibility>(Visibility.Hidden)
                         : lower == "visible" ? new StyleEnum<Visibility>(Visibility.Visible) : (object)null;
                case "position":
                    return lower == "absolute" ? new StyleEnum<Position>(Position.Absolute)
                         : lower == "relative" ? new StyleEnum<Position>(Position.Relative) : (object)null;
                case "opacity":
                    return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? new StyleFloat(f) : (object)null;
                case "aspectRatio":
                    return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var r) ? new StyleRatio(r) : (object)null;
                case "alignSelf":
                    switch (lower)
                    {
                        case "auto": return new StyleEnum<Align>(Align.Auto);
                        case "flex-start": return new StyleEnum<Align>(Align.FlexStart);
                        case "center": return new StyleEnum<Align>(Align.Center);
                        case "flex-end": return new StyleEnum<Align>(Align.FlexEnd);
                        case "stretch": return new StyleEnum<Align>(Align.Stretch);
                        default: return null;
                    }
                case "color": case "backgroundColor": case "borderTopColor": case "unityBackgroundImageTintColor":
                    var c = ParseColor(lower);
                    return c == null ? null : new StyleColor(c.Value);
                default:
                    if (lower == "auto") return new StyleLength(StyleKeyword.Auto);
                    if (lower.EndsWith("%") && float.TryParse(lower.TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out var p))
                        return new StyleLength(Length.Percent(p));
                    string num = lower.EndsWith("px") ? lower.Substring(0, lower.Length - 2) : lower;
                    return float.TryParse(num, NumberStyles.Float, CultureInfo.InvariantCulture, out var px) ? new StyleLength(px) : (object)null;
            }
        }

        /// <summary>
        /// Knows only six colour names besides hex and rgb(...) forms; Unity's USS also accepts the
        /// rest of the CSS colour keywords.
        /// </summary>
        private static Color? ParseColor(string s)
        {
            switch (s)
            {
                case "white": return Color.white;
                case "black": return Color.black;
                case "red": return Color.red;
                case "green": return Color.green;
                case "blue": return Color.blue;
                case "transparent": return new Color(0f, 0f, 0f, 0f);
            }
            if (s.StartsWith("#"))
            {
                string h = s.Substring(1);
                if (h.Length == 3 || h.Length == 4) { var x = ""; foreach (var ch in h) x += new string(ch, 2); h = x; }
                if ((h.Length != 6 && h.Length != 8) || !uint.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v)) return null;
                if (h.Length == 6) v = (v << 8) | 0xFF;
                return new Color(((v >> 24) & 0xFF) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
            }
            if (s.StartsWith("rgb"))
            {
                int a = s.IndexOf('('), b = s.IndexOf(')');
                if (a < 0 || b < a) return null;
                var parts = s.Substring(a + 1, b - a - 1).Split(',');
                var n = new float[4] { 0, 0, 0, 1 };
                for (int i = 0; i < parts.Length && i < 4; i++)
                    if (!float.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out n[i])) return null;
                return new Color(n[0] / 255f, n[1] / 255f, n[2] / 255f, n[3]);
            }
            return null;
        }

        /// <summary>Inline value if set, else the winning rule of the style sheets on the element and its ancestors.</summary>
        private static object Lookup(VisualElement e, string prop)
        {
            if (e._inline.values.TryGetValue(prop, out var v)) return v;
            return StyleSheet.Match(e, prop);
        }

        internal static T Enum<T>(VisualElement e, string prop, T fallback) where T : struct, IConvertible
        {
            var v = Lookup(e, prop);
            return v is StyleEnum<T> s && s.keyword == StyleKeyword.Undefined ? s.value : fallback;
        }

        internal static float Float(VisualElement e, string prop, float fallback)
        {
            var v = Lookup(e, prop);
            return v is StyleFloat s && s.keyword == StyleKeyword.Undefined ? s.value : fallback;
        }

        /// <summary>The length set for the property, or null for auto/none/unset.</summary>
        internal static Length? LengthOf(VisualElement e, string prop)
        {
            var v = Lookup(e, prop);
            return v is StyleLength s && s.keyword == StyleKeyword.Undefined ? s.value : (Length?)null;
        }

        internal static Color? ColorOf(VisualElement e, string prop)
        {
            var v = Lookup(e, prop);
            return v is StyleColor s && s.keyword == StyleKeyword.Undefined ? s.value : (Color?)null;
        }
    }
}
