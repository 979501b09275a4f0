using UnityEngine.UIElements;

namespace UI.Components
{
    [UxmlElement]
    public partial class RoomClearedBanner : VisualElement
    {
        readonly Label _label;

        IVisualElementScheduledItem _fadeOut;
        IVisualElementScheduledItem _hide;

        public RoomClearedBanner()
        {
            AddToClassList("room-cleared-banner");

            _label = new Label("ROOM CLEARED");
            _label.AddToClassList("room-cleared-banner__label");
            Add(_label);
        }

        /// <summary>
        /// Calling again while shown restarts the full show, hold and hide cycle from the start.
        /// </summary>
        public void Show()
        {
            // cancel any running animation or hide timer
            _fadeOut?.Pause();
            _hide?.Pause();

            // Display and opacity zero are set in the same frame so the later opacity change can
            // animate.
            style.display = DisplayStyle.Flex;
            style.opacity = 0f;

            // shortly after — triggers the fade-in transition
            schedule.Execute(() => style.opacity = 1f)
                    .ExecuteLater(10);

            // visible for ~2 seconds, then fade out
            _fadeOut = schedule.Execute(() => style.opacity = 0f);
            // A 2000 ms hold leaves 400 ms for the fade before the 2400 ms hide.
            _fadeOut.ExecuteLater(2000);

            // hide element after fade-out transition completes
            _hide = schedule.Execute(() => style.display = DisplayStyle.None);
            _hide.ExecuteLater(2400);
        }
    }
}
