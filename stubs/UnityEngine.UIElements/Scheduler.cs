// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements): element scheduler (Execute, ExecuteLater, Every, Until, Pause) on unscaled real time.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public struct TimerState
    {
        /// <summary>Time (ms) the item was started.</summary>
        public long start { get; set; }
        /// <summary>Time (ms) of this run.</summary>
        public long now { get; set; }
        /// <summary>Milliseconds since the last run (or since start for the first run).</summary>
        public long deltaTime { get; set; }
    }

    public interface IVisualElementScheduler
    {
        IVisualElementScheduledItem Execute(Action<TimerState> timerUpdateEvent);
        IVisualElementScheduledItem Execute(Action updateEvent);
    }

    public interface IVisualElementScheduledItem
    {
        VisualElement element { get; }
        bool isActive { get; }
        void Resume();
        void Pause();
        void ExecuteLater(long delayMs);
        IVisualElementScheduledItem StartingIn(long delayMs);
        IVisualElementScheduledItem Every(long intervalMs);
        IVisualElementScheduledItem Until(Func<bool> stopCondition);
        IVisualElementScheduledItem ForDuration(long durationMs);
    }

    internal sealed class Scheduler : IVisualElementScheduler
    {
        private readonly VisualElement _owner;
        internal Scheduler(VisualElement owner) { _owner = owner; }

        public IVisualElementScheduledItem Execute(Action<TimerState> timerUpdateEvent)
        {
            var item = new ScheduledItem(_owner, timerUpdateEvent ?? throw new ArgumentNullException(nameof(timerUpdateEvent)));
            item.Resume();
            return item;
        }

        public IVisualElementScheduledItem Execute(Action updateEvent)
        {
            if (updateEvent == null) throw new ArgumentNullException(nameof(updateEvent));
            return Execute(_ => updateEvent());
        }

        /// <summary>Milliseconds of unscaled real time, as the host advances it.</summary>
        internal static long NowMs => (long)Math.Round(Time.realtimeSinceStartup * 1000.0);
    }

    /// <summary>
    /// One scheduled action. It runs once after its delay, or repeatedly every interval, while active and
    /// while its element is attached to a panel; Until/ForDuration end it.
    /// </summary>
    internal sealed class ScheduledItem : IVisualElementScheduledItem
    {
        private readonly Action<TimerState> _action;
        private long _delay, _interval, _start, _lastRun, _endTime = -1;
        private bool _hasRun;
        private Func<bool> _until;

        internal ScheduledItem(VisualElement element, Action<TimerState> action)
        {
            this.element = element;
            _action = action;
        }

        public VisualElement element { get; }
        public bool isActive { get; private set; }

        public void Resume()
        {
            if (isActive) return;
            isActive = true;
            _start = Scheduler.NowMs;
            _hasRun = false;
            element._scheduled.Add(this);
            var p = element._panel;
            if (p != null && !p.items.Contains(this)) p.items.Add(this);
        }

        public void Pause()
        {
            if (!isActive) return;
            isActive = false;
            element._scheduled.Remove(this);
            element._panel?.items.Remove(this);
        }

        /// <summary>Cancels a pending run and schedules the item again, delayMs from now.</summary>
        public void ExecuteLater(long delayMs)
        {
            Pause();
            _delay = delayMs;
            Resume();
        }

        public IVisualElementScheduledItem StartingIn(long delayMs)
        {
            _delay = delayMs;
            return this;
        }

        public IVisualElementScheduledItem Every(long intervalMs)
        {
            _interval = Math.Max(0, intervalMs);
            // Every() makes the item repeat even with 0 interval (each tick).
            _repeat = true;
            return this;
        }

        private bool _repeat;

        public IVisualElementScheduledItem Until(Func<bool> stopCondition)
        {
            _until = stopCondition;
            return this;
        }

        public IVisualElementScheduledItem ForDuration(long durationMs)
        {
            _endTime = Scheduler.NowMs + durationMs;
            return this;
        }

        /// <summary>Runs the action if it is due at nowMs. Called by the panel's tick.</summary>
        internal void TickAt(long nowMs)
        {
            if (!isActive) return;
            if ((_until != null && _until()) || (_endTime >= 0 && nowMs > _endTime))
            {
                Pause();
                return;
            }
            long due = _hasRun ? _lastRun + _interval : _start + _delay;
            if (nowMs < due) return;
            var state = new TimerState { start = _start, now = nowMs, deltaTime = nowMs - (_hasRun ? _lastRun : _start) };
            _hasRun = true;
            _lastRun = nowMs;
            if (!_repeat) Pause();
            try { _action(state); }
            catch (Exception ex) { Debug.LogException(ex); }
        }
    }
}
