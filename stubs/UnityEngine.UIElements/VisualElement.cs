// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements): the VisualElement tree (children, classes, name, panel, focus, layout).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UIElements
{
    public enum PickingMode { Position, Ignore }

    /// <summary>The node of a UI tree. Add/Insert/Remove/Clear work on contentContainer; hierarchy works on the physical children.</summary>
    public class VisualElement : Focusable
    {
        internal readonly List<VisualElement> _children = new List<VisualElement>();
        private readonly List<string> _classes = new List<string>();
        internal readonly InlineStyle _inline;
        internal readonly List<StyleSheet> _styleSheets = new List<StyleSheet>();
        internal readonly List<ScheduledItem> _scheduled = new List<ScheduledItem>();
        internal readonly List<CallbackEntry> _callbacks = new List<CallbackEntry>();
        private Scheduler _scheduler;
        private bool _enabledSelf = true;
        internal Panel _panel;
        internal Rect? _lastGeometry;

        public VisualElement()
        {
            _inline = new InlineStyle(this);
        }

        public string name { get; set; }
        public string tooltip { get; set; }
        public PickingMode pickingMode { get; set; } = PickingMode.Position;

        // ---- tree ----
        public VisualElement parent { get; internal set; }
        public virtual VisualElement contentContainer => this;
        public Hierarchy hierarchy => new Hierarchy(this);

        public void Add(VisualElement child)
        {
            var target = contentContainer;
            if (target == this) hierarchy.Add(child); else target.Add(child);
        }

        public void Insert(int index, VisualElement element)
        {
            var target = contentContainer;
            if (target == this) hierarchy.Insert(index, element); else target.Insert(index, element);
        }

        public void Remove(VisualElement element)
        {
            var target = contentContainer;
            if (target == this) hierarchy.Remove(element); else target.Remove(element);
        }

        public void RemoveAt(int index)
        {
            var target = contentContainer;
            if (target == this) hierarchy.RemoveAt(index); else target.RemoveAt(index);
        }

        public void Clear()
        {
            var target = contentContainer;
            if (target == this) hierarchy.Clear(); else target.Clear();
        }

        public void RemoveFromHierarchy() => parent?.hierarchy.Remove(this);

        public int childCount => contentContainer == this ? _children.Count : contentContainer.childCount;
        public VisualElement this[int key] => contentContainer == this ? _children[key] : contentContainer[key];
        public int IndexOf(VisualElement element) => contentContainer == this ? _children.IndexOf(element) : contentContainer.IndexOf(element);
        public IEnumerable<VisualElement> Children() => contentContainer == this ? _children.ToArray() : contentContainer.Children();

        /// <summary>True when child is this element or one of its descendants.</summary>
        public bool Contains(VisualElement child)
        {
            for (var e = child; e != null; e = e.parent)
                if (e == this) return true;
            return false;
        }




        /// <summary>The physical children of an element, bypassing contentContainer.</summary>
        public readonly struct Hierarchy
        {
            private readonly VisualElement _owner;
            internal Hierarchy(VisualElement owner) { _owner = owner; }

            public VisualElement parent => _owner.parent;
            public int childCount => _owner._children.Count;
            public VisualElement this[int key] => _owner._children[key];
            public int IndexOf(VisualElement element) => _owner._children.IndexOf(element);
            public IEnumerable<VisualElement> Children() => _owner._children.ToArray();

            public void Add(VisualElement child) => Insert(_owner._children.Count, child);

            public void Insert(int index, VisualElement child)
            {
                if (child == null) throw new ArgumentNullException(nameof(child));
                if (child == _owner || child.Contains(_owner))
                    throw new ArgumentException("Cannot add an element to itself or to one of its descendants.");
                if (child.parent == _owner)
                {
                    // Re-adding to the same parent moves it.
                    int old = _owner._children.IndexOf(child);
                    _owner._children.RemoveAt(old);
                    if (old < index) index--;
                    _owner._children.Insert(Math.Min(index, _owner._children.Count), child);
                    return;
                }
                child.parent?.hierarchy.Remove(child);
                if (index < 0 || index > _owner._children.Count) throw new ArgumentOutOfRangeException(nameof(index));
                _owner._children.Insert(index, child);
                child.parent = _owner;
                child.SetPanel(_owner._panel);
            }

            public void Remove(VisualElement child)
            {
                if (child == null || child.parent != _owner)
                    throw new ArgumentException("This VisualElement is not my child");
                _owner._children.Remove(child);
                child.parent = null;
                child.SetPanel(null);
            }

            public void RemoveAt(int index) => Remove(_owner._children[index]);

            public void Clear()
            {
                foreach (var c in _owner._children.ToArray()) Remove(c);
            }
        }

        // ---- panel ----
        public IPanel panel => _panel;

        internal void SetPanel(Panel p)
        {
            if (_panel == p) return;
            var old = _panel;
            if (old != null)
            {
                foreach (var item in _scheduled) old.items.Remove(item);
                if (old.focusController.focusedElement == this) old.focusController.focusedElement = null;
            }
            // This stub only moves scheduled items and clears focus when the panel changes. It
            // sends no DetachFromPanelEvent or AttachToPanelEvent, which Unity sends to an element
            // and its descendants when they leave or join a panel.
            _panel = p;
            _lastGeometry = null;
            if (p != null)
                foreach (var item in _scheduled) if (!p.items.Contains(item)) p.items.Add(item);
            foreach (var c in _children) c.SetPanel(p);
        }

        // ---- classes ----
        public void AddToClassList(string className)
        {
            if (string.IsNullOrEmpty(className) || _classes.Contains(className)) return;
            _classes.Add(className);
        }

        public void RemoveFromClassList(string className) => _classes.Remove(className);
        public bool ClassListContains(string cls) => _classes.Contains(cls);

        public void EnableInClassList(string className, bool enable)
        {
            if (enable) AddToClassList(className); else RemoveFromClassList(className);
        }

        public IEnumerable<string> GetClasses() => _classes.ToArray();

        // ---- style ----
        public IStyle style => _inline;
        public IResolvedStyle resolvedStyle => new ResolvedStyle(this);
        public VisualElementStyleSheetSet styleSheets => new VisualElementStyleSheetSet(this);

        /// <summary>Shortcut for resolvedStyle.visibility; setting it writes style.visibility.</summary>
        public bool visible
        {
            get => resolvedStyle.visibility == Visibility.Visible;
            set => style.visibility = value ? Visibility.Visible : Visibility.Hidden;
        }

        // ---- enabled ----
        public bool enabledInHierarchy => _enabledSelf && (parent == null || parent.enabledInHierarchy);
        public void SetEnabled(bool value) => _enabledSelf = value;

        // ---- schedule ----
        public IVisualElementScheduler schedule => _scheduler ??= new Scheduler(this);

        // ---- focus ----
        public override bool canGrabFocus =>
            focusable && _panel != null && enabledInHierarchy && IsDisplayedAndVisible();

        private bool IsDisplayedAndVisible()
        {
            for (var e = this; e != null; e = e.parent)
            {
                var rs = e.resolvedStyle;
                if (rs.display == DisplayStyle.None || rs.visibility == Visibility.Hidden) return false;
            }
            return true;
        }
        public override FocusController focusController => _panel?.focusController;

        public override void Focus()
        {
            if (!canGrabFocus) return;
            // Focus here only writes focusedElement. Unity raises focus and blur events
            // (FocusOutEvent, BlurEvent, FocusInEvent, FocusEvent) on the elements losing and
            // gaining focus, and this stub raises none of them.
            _panel.focusController.focusedElement = this;
            Panel.lastFocused = _panel;
        }


        // ---- layout (no layout engine: sizes come from style, percentages of the parent, or content) ----
        /// <summary>Position from style left/top (pixels) and size from style width/height, relative to the parent.</summary>
        public Rect layout
        {
            get
            {
                float w = ResolveWidth();
                float h = ResolveHeight(w);
                float x = PixelsOr(StyleResolver.LengthOf(this, "left"), ParentWidth, 0f);
                float y = PixelsOr(StyleResolver.LengthOf(this, "top"), ParentHeight, 0f);
                // Siblings are never stacked here. Each child with no left or top sits at 0,0 of
                // its parent. In Unity, flexbox layout would place children of a column container
                // one below another.
                return new Rect(x, y, w, h);
            }
        }

        public Rect worldBound
        {
            get
            {
                var l = layout;
                if (parent == null) return l;
                var p = parent.worldBound;
                return new Rect(p.x + l.x, p.y + l.y, l.width, l.height);
            }
        }


        private float ParentWidth() => parent != null ? parent.ResolveWidth() : Panel.ScreenWidth;
        private float ParentHeight() => parent != null ? parent.ResolveHeight(parent.ResolveWidth()) : Panel.ScreenHeight;

        private static float PixelsOr(Length? len, Func<float> reference, float fallback)
        {
            if (len == null) return fallback;
            var l = len.Value;
            return l.unit == LengthUnit.Percent ? reference() * l.value / 100f : l.value;
        }

        internal float ResolveWidth()
        {
            var w = StyleResolver.LengthOf(this, "width");
            if (w != null) return PixelsOr(w, ParentWidth, 0f);
            return ParentWidth();
        }

        internal float ResolveHeight(float width)
        {
            var h = StyleResolver.LengthOf(this, "height");
            if (h != null) return PixelsOr(h, ParentHeight, 0f);
            if (parent == null && _panel != null && _panel.visualTree == this) return Panel.ScreenHeight;
            if (_inline.aspectRatio.keyword == StyleKeyword.Undefined && _inline.aspectRatio.value.value > 0f)
                return width / _inline.aspectRatio.value.value;
            float sum = ContentHeight();
            foreach (var c in _children)
            {
                // Children placed absolutely take no room in the flow.
                var rs = c.resolvedStyle;
                if (rs.display != DisplayStyle.None && rs.position != Position.Absolute) sum += c.ResolveHeight(c.ResolveWidth());
            }
            return sum;
        }

        /// <summary>The height of the element's own content (text lines for text elements).</summary>
        internal virtual float ContentHeight() => 0f;

        // ---- events ----
        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown)
            where TEventType : EventBase<TEventType>, new()
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback));
            foreach (var c in _callbacks)
                if (c.EventType == typeof(TEventType) && c.Phase == useTrickleDown && c.Callback.Equals(callback)) return;
            _callbacks.Add(new CallbackEntry(typeof(TEventType), callback, useTrickleDown, e => callback((TEventType)e)));
        }

        public void UnregisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown)
            where TEventType : EventBase<TEventType>, new()
        {
            _callbacks.RemoveAll(c => c.EventType == typeof(TEventType) && c.Phase == useTrickleDown && c.Callback.Equals(callback));
        }

        /// <summary>Dispatches the event with this element as its target (trickle down from the root, then bubble up).</summary>
        public void SendEvent(EventBase e) => EventDispatcher.Dispatch(this, e);

        internal bool HasCallbackFor(Type eventType)
        {
            foreach (var c in _callbacks) if (c.EventType == eventType) return true;
            return false;
        }

        /// <summary>The element's own reaction to an event that reached it as target and was not default-prevented.</summary>
        internal virtual void ExecuteDefaultAction(EventBase evt) { }

        public override string ToString()
        {
            var s = GetType().Name;
            if (!string.IsNullOrEmpty(name)) s += " #" + name;
            foreach (var c in _classes) s += " ." + c;
            return s;
        }
    }

    /// <summary>Base for anything that can hold keyboard focus.</summary>
    public abstract class Focusable : CallbackEventHandler
    {
        public bool focusable { get; set; }
        public abstract bool canGrabFocus { get; }
        public abstract FocusController focusController { get; }
        public abstract void Focus();
    }

    /// <summary>Base for anything that receives events.</summary>
    public abstract class CallbackEventHandler : IEventHandler { }

    /// <summary>Tracks the focused element of one panel.</summary>
    public class FocusController
    {
        internal FocusController() { }
        public Focusable focusedElement { get; internal set; }
    }
}
