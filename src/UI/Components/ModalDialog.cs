using System;
using UnityEngine.UIElements;

namespace UI.Components
{
    [UxmlElement]
    public partial class ModalDialog : VisualElement
    {
        /// <summary>
        /// Raised after a button's own callback has run and the dialog has left the hierarchy.
        /// </summary>
        public event Action OnClosed;

        readonly Label _title;
        readonly Label _message;
        readonly VisualElement _buttonRow;

        /// <summary>
        /// The element itself is the full-screen overlay; the visible panel is a child of it.
        /// </summary>
        public ModalDialog()
        {
            // Full-screen dim overlay — blocks interaction behind the dialog
            AddToClassList("modal-overlay");

            // Centered dialog panel
            var dialog = new VisualElement();
            dialog.AddToClassList("modal");
            Add(dialog);

            // Title
            _title = new Label();
            _title.AddToClassList("modal__title");
            dialog.Add(_title);

            // Body message
            _message = new Label();
            _message.AddToClassList("modal__message");
            dialog.Add(_message);

            // Button row — content only, no default buttons
            _buttonRow = new VisualElement();
            _buttonRow.AddToClassList("modal__buttons");
            dialog.Add(_buttonRow);
        }

        /// <summary>Add a button that invokes <paramref name="onClick"/> on click, then closes the modal.</summary>
        public ModalDialog AddButton(string label, Action onClick = null, bool primary = false)
        {
            // Order matters: the caller's callback runs while the dialog is still attached, then
            // it detaches, then listeners hear it closed.
            var btn = new Button(() => {
                onClick?.Invoke();
                RemoveFromHierarchy();
                OnClosed?.Invoke();
            });
            btn.text = label;
            btn.AddToClassList("modal__button");
            if (primary) btn.AddToClassList("modal__button--primary");
            _buttonRow.Add(btn);
            // Returns the same dialog so buttons can be chained; they appear in the order added.
            return this;
        }

        /// <summary>Create a modal with no buttons—add them with AddButton().</summary>
        public static ModalDialog Create(string title, string message)
        {
            // Create builds an unattached dialog; the caller must add it to a panel to show it.
            var modal = new ModalDialog();
            modal._title.text   = title;
            modal._message.text = message;
            return modal;
        }

        /// <summary>Convenience: confirm/cancel dialog.</summary>
        public static ModalDialog Confirm(string title, string message,
                                          Action onConfirm, Action onCancel = null)
            => Create(title, message)
               .AddButton("CONFIRM", onConfirm, primary: true)
               .AddButton("CANCEL",  onCancel);

        /// <summary>Convenience: informational dismiss-only dialog.</summary>
        public static ModalDialog Alert(string title, string message,
                                        Action onDismiss = null)
            => Create(title, message)
               .AddButton("OK", onDismiss, primary: true);
    }
}
