/*
 * Shows a terminal screen that the player opens and closes by interacting. Open makes the UI
 * visible, blocks gameplay input if a blocker exists, shows the cursor and builds a two-option
 * menu. Each option prints a result and offers Back, which rebuilds the menu; Close reverses the
 * visibility, input and cursor changes.
 */
using UI;
using UI.Terminal;
using UnityEngine;
using UnityEngine.UIElements;

namespace Interaction
{
    [RequireComponent(typeof(UIDocument))]
    [RequireComponent(typeof(TerminalController))]
    public class TerminalInteractable : Interactable
    {
        private TerminalController _terminal;
        /// <summary>
        /// Not required by the attributes, so it may be absent; calls on it use ?.
        /// </summary>
        private TerminalInputBlocker _inputBlocker;
        private UIDocument _document;
        private bool _isOpen;

        private void Awake()
        {
            _terminal = GetComponent<TerminalController>();
            _inputBlocker = GetComponent<TerminalInputBlocker>();
            _document = GetComponent<UIDocument>();
            // Hidden at start so the terminal appears only after the first interaction.
            _document.rootVisualElement.style.display = DisplayStyle.None;
        }

        public override void Interact()
        {
            if (_isOpen) Close();
            else Open();
        }

        private void Open()
        {
            _isOpen = true;
            _document.rootVisualElement.style.display = DisplayStyle.Flex;
            _inputBlocker?.SetTerminalOpen(true);
            HUDController.ShowCursor();

            // Cleared first so each opening starts on a fresh screen.
            _terminal.Clear();
            _terminal.PrintSystem("Terminal accessed");
            _terminal.PrintSystem("Select an option:");
            _terminal.AddSeparator();
            _terminal.AddChoices(
                ("View system status", OnViewStatus),
                ("Download intel", OnDownloadIntel)
            );
            _terminal.AddBottomChoices(("Close", Close));
        }

        private void OnViewStatus()
        {
            // Output is added below the menu rather than replacing it; Back then clears and
            // redraws.
            _terminal.PrintSuccess("All systems nominal");
            _terminal.AddSeparator();
            _terminal.AddChoices(("Back", ResetChoices));
        }

        private void OnDownloadIntel()
        {
            _terminal.PrintSuccess("Intel downloaded to datapad");
            _terminal.AddSeparator();
            _terminal.AddChoices(("Back", ResetChoices));
        }

        private void ResetChoices()
        {
            // Same menu as Open, without the access line.
            _terminal.Clear();
            _terminal.PrintSystem("Select an option:");
            _terminal.AddSeparator();
            _terminal.AddChoices(
                ("View system status", OnViewStatus),
                ("Download intel", OnDownloadIntel)
            );
            _terminal.AddBottomChoices(("Close", Close));
        }

        private void Close()
        {
            _isOpen = false;
            _inputBlocker?.SetTerminalOpen(false);
            _document.rootVisualElement.style.display = DisplayStyle.None;
            HUDController.RestoreCursorForGameplay();
        }
    }
}
