/*
 * Builds a self-removing notification. The message constructor adds a type-specific icon and CSS
 * class. It then schedules three timed steps: becoming visible, starting to fade out, and removing
 * itself from the hierarchy.
 */
using UnityEngine.UIElements;

namespace UI.Components
{
    [UxmlElement]
    public partial class ToastNotification : VisualElement
    {
        /// <summary>
        /// These are milliseconds from construction: visible at 0.01 s, fade-out class at 2.5 s,
        /// removal at 3 s. That leaves 0.5 s for the fade.
        /// </summary>
        const long VISIBLE_DELAY_MS = 10;
        const long FADE_OUT_DELAY_MS = 2500;
        const long REMOVE_DELAY_MS = 3000;

        readonly Label _message;

        public ToastNotification()
        {
            AddToClassList("toast");

            _message = new Label();
            _message.AddToClassList("toast__message");
            Add(_message);
        }

        public ToastNotification(string message, ToastType type = ToastType.Info) : this()
        {
            var icon = new Icon(IconFor(type));
            icon.AddToClassList("toast__icon");
            // The icon is inserted at index 0, before the message label.
            Insert(0, icon);

            _message.text = message;
            // The class comes from the enum name in lower case, so Warning becomes
            // "toast--warning".
            AddToClassList("toast--" + type.ToString().ToLowerInvariant());

            // The short delay separates adding the visible class from construction, so the class
            // change comes after the element's first state.
            schedule.Execute(() => AddToClassList("toast--visible")).ExecuteLater(VISIBLE_DELAY_MS);
            schedule.Execute(() => AddToClassList("toast--fade-out")).ExecuteLater(FADE_OUT_DELAY_MS);
            schedule.Execute(RemoveFromHierarchy).ExecuteLater(REMOVE_DELAY_MS);
        }

        /// <summary>
        /// Info and any unlisted type fall back to the round-info icon.
        /// </summary>
        static string IconFor(ToastType type) => type switch
        {
            ToastType.Success => "check-mark",
            ToastType.Warning => "info-question",
            ToastType.Error => "close-x",
            _ => "round-info",
        };
    }
}
