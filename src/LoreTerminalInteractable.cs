/*
 * Interactable that toggles a terminal UI listing archived lore events. Each Interact plays the
 * optional sound and switches between open and closed, tracked only by _isOpen. Opening shows the
 * document, tells the input blocker the terminal is open, shows the cursor, turns off auto-scroll
 * and rebuilds the terminal contents from the events list. Closing reverses the display, blocker
 * and cursor steps.
 */
using System.Collections.Generic;
using Interaction;
using UI;
using UI.Terminal;
using UnityEngine;
using UnityEngine.UIElements;

[RequireComponent(typeof(UIDocument))]
[RequireComponent(typeof(TerminalController))]
public class LoreTerminalInteractable : Interactable
{
    [SerializeField]
    private List<TerminalEvent> events = new List<TerminalEvent>();

    [SerializeField]
    private AudioSource _audioSource;
    
    private TerminalController _terminal;
    private TerminalInputBlocker _inputBlocker;
    private UIDocument _document;
    private bool _isOpen;

    private void Awake()
    {
        _terminal = GetComponent<TerminalController>();
        _inputBlocker = GetComponent<TerminalInputBlocker>();

        _document = GetComponent<UIDocument>();
        // Hidden from the start, so the terminal appears only after the first Interact.
        _document.rootVisualElement.style.display = DisplayStyle.None;
    }

    public override void Interact()
    {
        if (_audioSource != null)
        {
            _audioSource.Play();
        }
        
        if (_isOpen)
        {
            Close();
            return;
        }

        Open();
    }

    private void Open()
    {
        _isOpen = true;

        _document.rootVisualElement.style.display = DisplayStyle.Flex;

        _inputBlocker?.SetTerminalOpen(true);

        HUDController.ShowCursor();

        _terminal.AutoScroll = false;

        ShowLore();
    }

    private void Close()
    {
        _isOpen = false;

        _inputBlocker?.SetTerminalOpen(false);

        _document.rootVisualElement.style.display = DisplayStyle.None;

        HUDController.RestoreCursorForGameplay();
    }

    private void ShowLore()
    {
        // Cleared on every open, so the contents are rebuilt from scratch rather than appended.
        _terminal.Clear();

        _terminal.SetStatus("ARCHIVE");
        _terminal.PrintSystem("LOGS");
        _terminal.AddSeparator();

        // The Close choice is added before the empty check, so even with no events the terminal
        // can be closed from its own UI.
        _terminal.AddBottomChoices(
            ("Close", Close));

        if (events.Count == 0)
        {
            _terminal.PrintWarning("No archived events found.");
            return;
        }

        for (int i = 0; i < events.Count; i++)
        {
            TerminalEvent loreEvent = events[i];

            // Blank or whitespace-only fields fall back to placeholder text instead of printing
            // empty lines.
            string date =
                string.IsNullOrWhiteSpace(loreEvent.date)
                    ? "UNKNOWN DATE"
                    : loreEvent.date;

            string eventText =
                string.IsNullOrWhiteSpace(loreEvent.eventText)
                    ? "No event text recorded."
                    : loreEvent.eventText;

            _terminal.PrintSystem($"[{date}]");

            _terminal.Print(eventText);

            // Separators go only between entries: three events get two separators.
            if (i < events.Count - 1)
            {
                _terminal.AddSeparator();
            }
        }
    }
}
