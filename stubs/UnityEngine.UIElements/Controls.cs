// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements): controls (TextElement, Label, Button, ScrollView, Slider, DropdownField, Image) and UXML markers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UIElements
{
    /// <summary>Marks a VisualElement subclass usable from UXML.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class UxmlElementAttribute : Attribute
    {
        public readonly string name;
        public UxmlElementAttribute() { }
        public UxmlElementAttribute(string uxmlName) { name = uxmlName; }
    }

    /// <summary>Marks a property settable from a UXML attribute (kebab-case of its name unless named).</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class UxmlAttributeAttribute : Attribute
    {
        public readonly string name;
        public UxmlAttributeAttribute() { }
        public UxmlAttributeAttribute(string name) { this.name = name; }
    }

    public class TextElement : VisualElement
    {
        private string _text = "";
        public virtual string text { get => _text; set => _text = value ?? ""; }

        /// <summary>
        /// Height is line count times font size times 1.2, with no wrapping or glyph measurement as
        /// in Unity's text layout; two lines at size 12 give 28.8.
        /// </summary>
        internal override float ContentHeight()
        {
            if (string.IsNullOrEmpty(_text)) return 0f;
            int lines = 1;
            foreach (var ch in _text) if (ch == '\n') lines++;
            return lines * resolvedStyle.fontSize * 1.2f;
        }
    }

    public class Label : TextElement
    {
        public Label() : this(string.Empty) { }
        public Label(string text)
        {
            AddToClassList("unity-label");
            this.text = text;
        }
    }

    public class Button : TextElement
    {
        /// <summary>Raised when the button is clicked (ClickEvent or submit while focused, and enabled).</summary>
        public event Action clicked;

        public Button() : this(null) { }
        public Button(Action clickEvent)
        {
            AddToClassList("unity-button");
            focusable = true;
            if (clickEvent != null) clicked += clickEvent;
        }

        internal override void ExecuteDefaultAction(EventBase evt)
        {
            if ((evt is ClickEvent || evt is NavigationSubmitEvent) && enabledInHierarchy)
                clicked?.Invoke();
        }
    }

    public enum ScrollViewMode { Vertical, Horizontal, VerticalAndHorizontal }
    public enum ScrollerVisibility { Auto, AlwaysVisible, Hidden }

    /// <summary>A scrollable view; children added with Add go into contentContainer (inside contentViewport).</summary>
    public class ScrollView : VisualElement
    {
        public enum TouchScrollBehavior { Unrestricted, Elastic, Clamped }

        private readonly VisualElement _content;
        private Vector2 _scrollOffset;

        public ScrollView() : this(ScrollViewMode.Vertical) { }
        public ScrollView(ScrollViewMode scrollViewMode)
        {
            AddToClassList("unity-scroll-view");
            mode = scrollViewMode;
            contentViewport = new VisualElement { name = "unity-content-viewport" };
            contentViewport.AddToClassList("unity-scroll-view__content-viewport");
            _content = new VisualElement { name = "unity-content-container" };
            _content.AddToClassList("unity-scroll-view__content-container");
            contentViewport.hierarchy.Add(_content);
            hierarchy.Add(contentViewport);
        }

        public ScrollViewMode mode { get; set; }
        public VisualElement contentViewport { get; }
        public override VisualElement contentContainer => _content;
        public ScrollerVisibility verticalScrollerVisibility { get; set; } = ScrollerVisibility.Auto;
        public ScrollerVisibility horizontalScrollerVisibility { get; set; } = ScrollerVisibility.Auto;
        public float mouseWheelScrollSize { get; set; } = 18f;
        public TouchScrollBehavior touchScrollBehavior { get; set; } = TouchScrollBehavior.Clamped;

        /// <summary>The scroll position, kept between 0 and the content size beyond the viewport.</summary>
        public Vector2 scrollOffset
        {
            get => _scrollOffset;
            set
            {
                var content = _content.layout;
                var view = contentViewport.layout;
                float maxX = Mathf.Max(0f, content.width - view.width);
                float maxY = Mathf.Max(0f, content.height - view.height);
                _scrollOffset = new Vector2(Mathf.Clamp(value.x, 0f, maxX), Mathf.Clamp(value.y, 0f, maxY));
            }
        }

    }

    public interface INotifyValueChanged<T>
    {
        T value { get; set; }
        void SetValueWithoutNotify(T newValue);
    }

    public static class INotifyValueChangedExtensions
    {
        public static bool RegisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (!(control is VisualElement e)) return false;
            e.RegisterCallback(callback);
            return true;
        }

        public static bool UnregisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (!(control is VisualElement e)) return false;
            e.UnregisterCallback(callback);
            return true;
        }
    }

    /// <summary>A labelled field holding a value; setting value sends a ChangeEvent when it changes.</summary>
    public abstract class BaseField<TValueType> : VisualElement, INotifyValueChanged<TValueType>
    {
        protected TValueType rawValue;
        private readonly Label _labelElement;

        protected BaseField(string label)
        {
            focusable = true;
            _labelElement = new Label(label ?? "");
            _labelElement.AddToClassList("unity-base-field__label");
            hierarchy.Add(_labelElement);
        }

        public string label { get => _labelElement.text; set => _labelElement.text = value; }

        public virtual TValueType value
        {
            get => rawValue;
            set
            {
                var previous = rawValue;
                SetValueWithoutNotify(value);
                // The ChangeEvent goes out even for a field in no panel, unlike Unity, which then
                // only sets the value silently.
                if (EqualityComparer<TValueType>.Default.Equals(previous, rawValue)) return;
                using (var evt = ChangeEvent<TValueType>.GetPooled(previous, rawValue))
                    SendEvent(evt);
            }
        }

        public virtual void SetValueWithoutNotify(TValueType newValue) => rawValue = newValue;
    }

    public class Slider : BaseField<float>
    {
        private float _low, _high = 10f;

        public Slider() : this(null, 0f, 10f) { }
        public Slider(float start, float end) : this(null, start, end) { }
        public Slider(string label, float start = 0f, float end = 10f) : base(label)
        {
            AddToClassList("unity-slider");
            _low = start;
            _high = end;
            rawValue = start;
        }

        public float lowValue { get => _low; set { _low = value; SetValueWithoutNotify(rawValue); } }
        public float highValue { get => _high; set { _high = value; SetValueWithoutNotify(rawValue); } }
        public float range => _high - _low;

        /// <summary>Stores the value kept within lowValue..highValue.</summary>
        public override void SetValueWithoutNotify(float newValue)
        {
            float min = Mathf.Min(_low, _high), max = Mathf.Max(_low, _high);
            rawValue = Mathf.Clamp(newValue, min, max);
        }
    }

    /// <summary>A field choosing one of its choices; value may also hold text outside them (index is then -1).</summary>
    public class DropdownField : BaseField<string>
    {
        private List<string> _choices = new List<string>();

        public DropdownField() : this(null) { }
        public DropdownField(string label) : base(label) { AddToClassList("unity-base-popup-field"); }
        public DropdownField(List<string> choices, int defaultIndex) : this(null, choices, defaultIndex) { }
        public DropdownField(string label, List<string> choices, int defaultIndex) : this(label)
        {
            this.choices = choices;
            SetValueWithoutNotify(defaultIndex >= 0 && defaultIndex < _choices.Count ? _choices[defaultIndex] : null);
        }

        public List<string> choices
        {
            get => _choices;
            set => _choices = value ?? new List<string>();
        }

        public int index
        {
            get => rawValue == null ? -1 : _choices.IndexOf(rawValue);
            set => this.value = value >= 0 && value < _choices.Count ? _choices[value] : null;
        }

    }

    public class Image : VisualElement
    {
        public Image()
        {
            AddToClassList("unity-image");
        }

        public Texture image { get; set; }
        public Sprite sprite { get; set; }
        public ScaleMode scaleMode { get; set; } = ScaleMode.ScaleToFit;

        /// <summary>With auto height, the picture keeps its proportions at the resolved width.</summary>
        internal override float ContentHeight()
        {
            // Only the texture gives a height; a sprite alone yields 0 here, although Unity's
            // Image also sizes itself from a sprite.
            float w = image != null ? image.width : 0f, h = image != null ? image.height : 0f;
            if (w <= 0f || h <= 0f) return 0f;
            return ResolveWidth() * h / w;
        }
    }
}
