/*
 * A HUD meter made of an icon or text label, then a background track that holds the fill and a
 * flash overlay. Callers write Value to resize the fill as a percentage width. They call Flash to
 * pulse a USS class on the overlay. Label, Icon and Variant come from UXML or code and only toggle
 * text and USS classes, so the look and timing of the flash live entirely in the stylesheet.
 */
using UnityEngine;
using UnityEngine.UIElements;

namespace UI.Components
{
    // Что: atomic HUD meter; it does not define bar layout or gameplay thresholds.
    // Ценность: exposes Value for the fill and Flash() for a short damage/heal highlight.
    // Почему: label, icon and colour variant are set through UXML attributes and USS classes.
    [UxmlElement]
    public partial class Bar : VisualElement
    {
        private readonly Label _label;
        private readonly Icon _icon;
        private readonly VisualElement _fill;
        private readonly VisualElement _flashOverlay;
        private string _iconName;
        private string _variant;

        [UxmlAttribute]
        public string Label
        {
            get => _label.text;
            set => _label.text = value;
        }

        [UxmlAttribute]
        public string Icon
        {
            get => _iconName;
            set
            {
                // Icon and label exclude each other: a non-empty name shows the icon and hides the
                // text, while null or empty hides the icon and shows the text again.
                _iconName = value;
                bool hasIcon = !string.IsNullOrEmpty(value);
                _icon.IconName = value;
                _icon.EnableInClassList("hidden", !hasIcon);
                _label.EnableInClassList("hidden", hasIcon);
            }
        }

        [UxmlAttribute]
        public string Variant
        {
            get => _variant;
            set
            {
                // The previous modifier class is removed first so only one bar--<variant> class is
                // present; setting "hp" and then "shield" leaves just bar--shield, and null or
                // empty leaves none.
                if (!string.IsNullOrEmpty(_variant))
                {
                    RemoveFromClassList($"bar--{_variant}");
                }
                _variant = value;
                if (!string.IsNullOrEmpty(value))
                {
                    AddToClassList($"bar--{value}");
                }
            }
        }

        public float Value
        {
            // Write-only; the input is clamped to 0..1 before scaling, so 0.37 gives a 37% width,
            // 1.5 gives 100% and -0.2 gives 0%.
            set => _fill.style.width = Length.Percent(Mathf.Clamp01(value) * 100f);
        }

        public Bar()
        {
            AddToClassList("bar");

            _icon = new Icon();
            _icon.AddToClassList("bar__icon");
            _icon.AddToClassList("hidden");
            Add(_icon);

            _label = new Label();
            _label.AddToClassList("bar__label");
            Add(_label);

            var bg = new VisualElement();
            bg.AddToClassList("bar__bg");
            Add(bg);

            _fill = new VisualElement();
            _fill.AddToClassList("bar__fill");
            bg.Add(_fill);

            _flashOverlay = new VisualElement();
            _flashOverlay.AddToClassList("bar__flash-overlay");
            bg.Add(_flashOverlay);
        }

        public void Flash(string variant = "damage")
        {
            // Both flash classes are cleared now and the requested one is added on the next tick,
            // so a repeated call restarts the highlight; the added class is removed 200 ms after
            // it appears.
            _flashOverlay.RemoveFromClassList("bar__flash--damage");
            _flashOverlay.RemoveFromClassList("bar__flash--heal");

            schedule.Execute(() =>
            {
                _flashOverlay.AddToClassList($"bar__flash--{variant}");
                _flashOverlay.schedule.Execute(() =>
                    _flashOverlay.RemoveFromClassList($"bar__flash--{variant}")
                ).ExecuteLater(200);
            });
        }
    }
}
