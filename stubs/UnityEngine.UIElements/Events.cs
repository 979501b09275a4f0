// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements): events (pointer, click, keyboard, change, geometry) and their dispatch.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UIElements
{
    public delegate void EventCallback<in TEventType>(TEventType evt);

    public enum TrickleDown { NoTrickleDown = 0, TrickleDown = 1 }

    public enum PropagationPhase { None, TrickleDown, AtTarget, BubbleUp, DefaultAction }

    internal sealed class CallbackEntry
    {
        public readonly Type EventType;
        public readonly Delegate Callback;
        public readonly TrickleDown Phase;
        public readonly Action<EventBase> Invoke;
        public CallbackEntry(Type t, Delegate cb, TrickleDown phase, Action<EventBase> invoke)
        {
            EventType = t; Callback = cb; Phase = phase; Invoke = invoke;
        }
    }

    public abstract class EventBase : IDisposable
    {
        public IEventHandler target { get; set; }
        public IEventHandler currentTarget { get; internal set; }
        public PropagationPhase propagationPhase { get; internal set; }
        public long timestamp { get; internal set; }
        public bool bubbles { get; protected set; } = true;
        public bool tricklesDown { get; protected set; } = true;
        /// <summary>
        /// Nothing here sets these three flags, as the stub lacks Unity's StopPropagation,
        /// StopImmediatePropagation and PreventDefault, so they stay false and every listener and
        /// default action runs.
        /// </summary>
        public bool isPropagationStopped { get; private set; }
        public bool isImmediatePropagationStopped { get; private set; }
        public bool isDefaultPrevented { get; private set; }


        internal void ResetState()
        {
            target = null; currentTarget = null; propagationPhase = PropagationPhase.None;
            isPropagationStopped = isImmediatePropagationStopped = isDefaultPrevented = false;
            timestamp = Scheduler.NowMs;
        }

        public virtual void Dispose() { }
    }

    /// <summary>Marker for anything events can target (every VisualElement).</summary>
    public interface IEventHandler { }

    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new()
    {
        /// <summary>A fresh event (the stand-in does not pool; Dispose does nothing).</summary>
        public static T GetPooled()
        {
            var e = new T();
            e.ResetState();
            return e;
        }
    }

    public interface IPointerEvent
    {
        int pointerId { get; }
        Vector3 position { get; }
        Vector3 localPosition { get; }
        int button { get; }
    }

    public abstract class PointerEventBase<T> : EventBase<T>, IPointerEvent where T : PointerEventBase<T>, new()
    {
        public int pointerId { get; set; }
        public Vector3 position { get; set; }
        public Vector3 localPosition { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; }
    }

    public sealed class PointerDownEvent : PointerEventBase<PointerDownEvent> { }
    public sealed class PointerUpEvent : PointerEventBase<PointerUpEvent> { }
    public sealed class PointerMoveEvent : PointerEventBase<PointerMoveEvent> { }
    public sealed class PointerEnterEvent : PointerEventBase<PointerEnterEvent>
    {
        public PointerEnterEvent() { bubbles = false; }
    }
    public sealed class PointerLeaveEvent : PointerEventBase<PointerLeaveEvent>
    {
        public PointerLeaveEvent() { bubbles = false; }
    }
    public sealed class ClickEvent : PointerEventBase<ClickEvent> { }

    public abstract class KeyboardEventBase<T> : EventBase<T> where T : KeyboardEventBase<T>, new()
    {
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
    }

    public sealed class KeyDownEvent : KeyboardEventBase<KeyDownEvent>
    {
        public static KeyDownEvent GetPooled(char c, KeyCode keyCode)
        {
            var e = GetPooled();
            e.character = c;
            e.keyCode = keyCode;
            return e;
        }
    }

    /// <summary>Sent to the focused element when the submit key (Return, Enter, Space) is pressed.</summary>
    public sealed class NavigationSubmitEvent : EventBase<NavigationSubmitEvent> { }

    public sealed class GeometryChangedEvent : EventBase<GeometryChangedEvent>
    {
        public GeometryChangedEvent() { bubbles = false; tricklesDown = false; }
        public Rect oldRect { get; set; }
        public Rect newRect { get; set; }

        public static GeometryChangedEvent GetPooled(Rect oldRect, Rect newRect)
        {
            var e = GetPooled();
            e.oldRect = oldRect;
            e.newRect = newRect;
            return e;
        }
    }

    public sealed class ChangeEvent<T> : EventBase<ChangeEvent<T>>
    {
        public T previousValue { get; set; }
        public T newValue { get; set; }

        public static ChangeEvent<T> GetPooled(T previousValue, T newValue)
        {
            var e = GetPooled();
            e.previousValue = previousValue;
            e.newValue = newValue;
            return e;
        }
    }

    /// <summary>Trickle-down phase from the root to the target's parent, then the target, then bubbling up to the root.</summary>
    internal static class EventDispatcher
    {
        internal static void Dispatch(VisualElement target, EventBase evt)
        {
            if (target == null || evt == null) return;
            evt.target = target;
            var path = new List<VisualElement>();
            for (var e = target.parent; e != null; e = e.parent) path.Add(e);   // parent .. root

            if (evt.tricklesDown)
            {
                evt.propagationPhase = PropagationPhase.TrickleDown;
                for (int i = path.Count - 1; i >= 0 && !evt.isPropagationStopped; i--)
                    Invoke(path[i], evt, TrickleDown.TrickleDown);
            }

            if (!evt.isPropagationStopped)
            {
                evt.propagationPhase = PropagationPhase.AtTarget;
                Invoke(target, evt, TrickleDown.TrickleDown);
                if (!evt.isImmediatePropagationStopped) Invoke(target, evt, TrickleDown.NoTrickleDown);
            }

            if (evt.bubbles)
            {
                evt.propagationPhase = PropagationPhase.BubbleUp;
                for (int i = 0; i < path.Count && !evt.isPropagationStopped; i++)
                    Invoke(path[i], evt, TrickleDown.NoTrickleDown);
            }

            evt.currentTarget = target;
            if (!evt.isDefaultPrevented)
            {
                evt.propagationPhase = PropagationPhase.DefaultAction;
                target.ExecuteDefaultAction(evt);
            }
            evt.propagationPhase = PropagationPhase.None;
        }

        private static void Invoke(VisualElement e, EventBase evt, TrickleDown phase)
        {
            var type = evt.GetType();
            foreach (var cb in e._callbacks.ToArray())
            {
                if (evt.isImmediatePropagationStopped) return;
                if (cb.EventType != type || cb.Phase != phase || !e._callbacks.Contains(cb)) continue;
                evt.currentTarget = e;
                cb.Invoke(evt);
            }
        }
    }
}
