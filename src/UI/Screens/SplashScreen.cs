using System;
using UnityEngine;
using UnityEngine.UIElements;

namespace UI.Screens
{
    // Что: title screen that introduces the game and advances on any input.
    // Value: players see the title before the main menu.
    // Why: advances automatically after a delay, or earlier on a key press or click.
    public class SplashScreen : UIScreen
    {
        /// <summary>
        /// Auto-advance delay: 4500 ms is 4.5 seconds.
        /// </summary>
        private const long AutoAdvanceMs = 4500;

        public event Action OnComplete;

        /// <summary>
        /// Guards Complete so OnComplete fires once per Show, whether from the timer, a key or a
        /// click.
        /// </summary>
        private bool _completed;
        private IVisualElementScheduledItem _autoAdvance;

        public SplashScreen() : base("splash-screen")
        {
            // Must be focusable to receive KeyDownEvent for the skip.
            focusable = true;

            var container = new VisualElement();
            container.AddToClassList("splash-screen__container");

            var title = new Label("PROTOCOL X14");
            title.AddToClassList("splash-screen__title");
            container.Add(title);

            Add(container);
        }

        public override void Show()
        {
            // Reset so the screen can be shown again after a previous completion.
            _completed = false;
            base.Show();
            AddToClassList("splash-screen--fade-in");

            // Focus is requested on the next scheduler tick, after the screen is shown.
            schedule.Execute(() => Focus());

            _autoAdvance = schedule.Execute(Complete);
            _autoAdvance.ExecuteLater(AutoAdvanceMs);

            // Registered on each Show and removed in Complete, so handlers do not pile up across
            // shows.
            RegisterCallback<KeyDownEvent>(OnSkipKey);
            RegisterCallback<PointerDownEvent>(OnSkipPointer);
        }

        private void OnSkipKey(KeyDownEvent evt)
        {
            Complete();
        }

        private void OnSkipPointer(PointerDownEvent evt)
        {
            Complete();
        }

        private void Complete()
        {
            if (_completed)
            {
                return;
            }

            _completed = true;
            // Stops the pending timer so a manual skip is not followed by a second, ignored call.
            _autoAdvance?.Pause();
            UnregisterCallback<KeyDownEvent>(OnSkipKey);
            UnregisterCallback<PointerDownEvent>(OnSkipPointer);
            OnComplete?.Invoke();
        }
    }
}
