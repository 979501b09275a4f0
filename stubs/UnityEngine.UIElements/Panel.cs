// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements): panels, UIDocument (the component showing a tree) and panel coordinates.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UIElements
{
    public interface IPanel
    {
        VisualElement visualTree { get; }
        FocusController focusController { get; }
    }

    /// <summary>
    /// The surface a UIDocument draws on. While its root is attached (document enabled), the panel is live:
    /// its elements' scheduled items run on each UIToolkitHost.Tick and geometry changes are reported.
    /// </summary>
    internal sealed class Panel : IPanel
    {
        internal static readonly List<Panel> live = new List<Panel>();
        internal static Panel lastFocused;

        internal readonly List<ScheduledItem> items = new List<ScheduledItem>();
        internal readonly UIDocument document;

        internal Panel(UIDocument document, VisualElement root)
        {
            this.document = document;
            visualTree = root;
        }

        public VisualElement visualTree { get; }
        public FocusController focusController { get; } = new FocusController();
        internal bool attached => visualTree._panel == this;

        internal void Attach()
        {
            if (attached) return;
            visualTree.SetPanel(this);
            if (!live.Contains(this)) live.Add(this);
        }

        internal void Detach()
        {
            if (!attached) return;
            visualTree.SetPanel(null);
            live.Remove(this);
            if (lastFocused == this) lastFocused = null;
        }

        internal static float ScreenWidth => Screen.width > 0 ? Screen.width : 1920f;
        internal static float ScreenHeight => Screen.height > 0 ? Screen.height : 1080f;

        /// <summary>Runs the due scheduled items, then reports geometry changes to elements listening for them.</summary>
        internal void Tick(long nowMs)
        {
            foreach (var item in items.ToArray())
                if (item.element._panel == this) item.TickAt(nowMs);
            if (attached) ReportGeometry(visualTree);
        }

        private void ReportGeometry(VisualElement e)
        {
            if (e._panel != this) return;
            if (e.HasCallbackFor(typeof(GeometryChangedEvent)))
            {
                var now = e.layout;
                if (e._lastGeometry == null || !SameRect(e._lastGeometry.Value, now))
                {
                    var old = e._lastGeometry ?? new Rect(0, 0, 0, 0);
                    e._lastGeometry = now;
                    using (var evt = GeometryChangedEvent.GetPooled(old, now))
                        e.SendEvent(evt);
                }
            }
            foreach (var c in e._children.ToArray()) ReportGeometry(c);
        }

        private static bool SameRect(Rect a, Rect b) => a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
    }

    public static class RuntimePanelUtils
    {
        /// <summary>Panel position (origin top-left, y down) of a world point seen by the camera.</summary>
        public static Vector2 CameraTransformWorldToPanel(IPanel panel, Vector3 worldPosition, Camera camera)
        {
            Vector3 screen = camera.WorldToScreenPoint(worldPosition);
            return ScreenToPanel(panel, new Vector2(screen.x, screen.y));
        }

        /// <summary>Screen position (origin bottom-left) to panel position (origin top-left); the panel is screen-sized.</summary>
        public static Vector2 ScreenToPanel(IPanel panel, Vector2 screenPosition)
        {
            return new Vector2(screenPosition.x, Panel.ScreenHeight - screenPosition.y);
        }
    }

    /// <summary>
    /// Shows a tree of elements: rootVisualElement holds a clone of visualTreeAsset. The root is built on first
    /// use, attached to its panel while the component is enabled and detached when disabled.
    /// </summary>
    public class UIDocument : MonoBehaviour
    {
        // Serialized (copied by Instantiate), as the scene would store them.
        [SerializeField] private VisualTreeAsset _asset;
        [SerializeField] private float _sortingOrder;
        private VisualElement _root;
        private Panel _panel;

        /// <summary>Documents with a higher order are drawn above (and are searched first by UIToolkitHost.Click).</summary>
        public float sortingOrder { get => _sortingOrder; set => _sortingOrder = value; }

        public VisualTreeAsset visualTreeAsset
        {
            get => _asset;
            set
            {
                if (ReferenceEquals(_asset, value)) return;
                _asset = value;
                // Changing the asset of a built document rebuilds its content.
                if (_root != null)
                {
                    _root.Clear();
                    _asset?.CloneTree(_root);
                }
            }
        }

        public VisualElement rootVisualElement
        {
            get
            {
                EnsureRoot();
                return _root;
            }
        }

        private void EnsureRoot()
        {
            if (_root != null) return;
            _root = new TemplateContainer { name = gameObject != null ? gameObject.name + "-container" : null };
            _root.AddToClassList("unity-ui-document__root");
            _asset?.CloneTree(_root);
            _panel = new Panel(this, _root);
            if (isActiveAndEnabled) _panel.Attach();
        }

        private void OnEnable()
        {
            EnsureRoot();
            _panel.Attach();
        }

        private void OnDisable()
        {
            _panel?.Detach();
        }

        private void OnDestroy()
        {
            _panel?.Detach();
        }
    }
}
