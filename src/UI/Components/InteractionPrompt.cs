using UnityEngine;
using UnityEngine.UIElements;

namespace UI.Components
{
    // Что: atomic pickup prompt atom; it displays bracketed input and an action label only.
    // Ценность: shown and hidden by the HUD when an interaction becomes available or is cleared.
    // Почему: centralizes pickup-prompt rendering so interpretation stays in the controller.
    [UxmlElement]
    public partial class InteractionPrompt : VisualElement
    {
        private readonly Label _keyLabel;
        private readonly Label _actionLabel;

        public InteractionPrompt()
        {
            AddToClassList("interaction-prompt");
            // Children also ignore picking, so the prompt never intercepts pointer input.
            pickingMode = PickingMode.Ignore;

            _keyLabel = new Label("[E]");
            _keyLabel.AddToClassList("interaction-prompt__key");
            _keyLabel.pickingMode = PickingMode.Ignore;
            Add(_keyLabel);

            _actionLabel = new Label("INTERACT");
            _actionLabel.AddToClassList("interaction-prompt__action");
            _actionLabel.pickingMode = PickingMode.Ignore;
            Add(_actionLabel);
        }

        public void Show(string keyDisplay)
        {
            // keyDisplay is wrapped in brackets here, so callers pass the bare key text, as in "E"
            // giving "[E]".
            _keyLabel.text = $"[{keyDisplay}]";
            // Visibility depends only on this USS class; the action label keeps its default text.
            AddToClassList("interaction-prompt--visible");
        }

        public void Hide()
        {
            RemoveFromClassList("interaction-prompt--visible");
        }
    }
}
