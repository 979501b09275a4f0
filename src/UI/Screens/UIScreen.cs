using UnityEngine.UIElements;

namespace UI.Screens
{
    // Что: base class for full-screen UI (menu, <see cref="VictoryScreen"/>, pause); handles show/hide display toggling.
    // Ценность: every top-level screen has a consistent visibility API.
    // Почему: avoids duplicating display-style logic per screen.
    public abstract class UIScreen : VisualElement
    {
        /// <summary>
        /// screenClass is the USS class that identifies the specific screen.
        /// </summary>
        protected UIScreen(string screenClass)
        {
            AddToClassList("screen");
            AddToClassList(screenClass);

            // Initially hidden until shown.
            style.display = DisplayStyle.None;
        }

        public virtual void Show()
        {
            style.display = DisplayStyle.Flex;
            // On the next scheduler tick, once shown, the button made with focused: true takes focus.
            schedule.Execute(() => this.Q<Button>(null, "menu-button--focused")?.Focus());
        }

        public virtual void Hide()
        {
            style.display = DisplayStyle.None;
        }

        /// <summary>
        /// Reads the resolved style, so it reflects Show or Hide only after the next layout pass.
        /// </summary>
        public bool IsVisible => resolvedStyle.display == DisplayStyle.Flex;
    }
}
