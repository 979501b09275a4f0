/*
 * Shows a tutorial terminal whose topics come from a serialized list, falling back to three
 * built-in topics when the list is empty. Interacting plays a sound and toggles the screen.
 * Opening shows one button per topic; a topic lists its events with Back and Close buttons.
 * TutorialChoice moves older single-entry data into its events list when deserialized.
 */
using System;
using System.Collections.Generic;
using UI;
using UI.Terminal;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

namespace Interaction
{
    [RequireComponent(typeof(UIDocument))]
    [RequireComponent(typeof(TerminalController))]
    public class TutorialTerminalInteractable : Interactable
    {
        /// <summary>
        /// One menu topic. date and eventText are hidden older fields; FormerlySerializedAs keeps
        /// data saved under the names label and text.
        /// </summary>
        [Serializable]
        private class TutorialChoice : ISerializationCallbackReceiver
        {
            [FormerlySerializedAs("label")]
            public string title;
            [HideInInspector] [SerializeField] private string date;
            [HideInInspector] [SerializeField] [FormerlySerializedAs("text")] private string eventText;
            public List<TerminalEvent> events = new List<TerminalEvent>();

            public TutorialChoice() { }

            public TutorialChoice(string title, string date, string eventText)
            {
                this.title = title;
                events = new List<TerminalEvent>
                {
                    new TerminalEvent { date = date, eventText = eventText }
                };
            }

            public void OnBeforeSerialize() { }

            /// <summary>
            /// Moves the older fields into events only when events is empty and at least one field
            /// has text. Example: saved data with date and eventText but no events becomes one
            /// event.
            /// </summary>
            public void OnAfterDeserialize()
            {
                events ??= new List<TerminalEvent>();
                if (events.Count > 0)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(date) && string.IsNullOrWhiteSpace(eventText))
                {
                    return;
                }

                events.Add(new TerminalEvent
                {
                    date = date,
                    eventText = eventText
                });
            }
        }

        [SerializeField] private AudioSource _audioSource;

        /// <summary>
        /// Topics for new components; DefaultChoices builds the same three.
        /// </summary>
        [SerializeField]
        private List<TutorialChoice> choices = new List<TutorialChoice>
        {
            new TutorialChoice("CONTROLS", "TRAINING", "MOVEMENT\nWASD          Move\nSHIFT         Sprint\nMOUSE         Aim\n\nCOMBAT\nLMB           Fire weapon\nRMB           Scan enemy\nSPACE         Use scanned ability\n\nINTERACTION\nE             Interact\n\nOTHER\nESC           Pause"),
            new TutorialChoice("OBJECTIVE", "MISSION BRIEFING", "> Clear hostile entities from each wave area\n> Collect keycards to unlock doors\n> Navigate through rooms to reach the exit\n\nYour armor auto-recharges after 5 seconds of not taking damage."),
            new TutorialChoice("TIPS", "FIELD TIPS", "> Scan enemies to learn their abilities and charge your special weapon\n> Watch for damage direction indicators on your HUD")
        };

        private TerminalController _terminal;
        private TerminalInputBlocker _inputBlocker;
        private UIDocument _document;
        private bool _isOpen;

        private void Awake()
        {
            _terminal = GetComponent<TerminalController>();
            // Passes the audio source to the terminal for button clicks.
            _terminal.SetButtonClickAudioSource(_audioSource);
            _inputBlocker = GetComponent<TerminalInputBlocker>();
            _document = GetComponent<UIDocument>();
            _document.rootVisualElement.style.display = DisplayStyle.None;
        }

        public override void Interact()
        {
            // The sound plays on both opening and closing.
            if (_audioSource != null)
            {
                _audioSource.Play();
            }

            if (_isOpen) Close();
            else Open();
        }

        private void Open()
        {
            _isOpen = true;
            _document.rootVisualElement.style.display = DisplayStyle.Flex;
            _inputBlocker?.SetTerminalOpen(true);
            HUDController.ShowCursor();

            // Auto-scroll is off while shown; ShowChoice scrolls to the top itself.
            _terminal.AutoScroll = false;
            ShowMainMenu();
        }

        private void ShowMainMenu()
        {
            _terminal.Clear();
            _terminal.SetStatus("READY");
            _terminal.PrintSystem("Select a topic:");

            List<(string label, Action action)> menuOptions = new List<(string label, Action action)>();

            foreach (TutorialChoice choice in GetMenuChoices())
            {
                // Null entries are skipped; blank titles show as UNTITLED.
                if (choice == null)
                {
                    continue;
                }

                string label = string.IsNullOrWhiteSpace(choice.title) ? "UNTITLED" : choice.title;
                // Each loop pass has its own choice variable, so each button opens its own topic.
                menuOptions.Add((label, () => ShowChoice(choice)));
            }

            _terminal.AddChoices(menuOptions.ToArray());
            _terminal.AddBottomChoices(("CLOSE", Close));
        }

        private IEnumerable<TutorialChoice> GetMenuChoices()
        {
            // A null or empty list falls back to the built-in topics, created fresh on each call.
            return choices != null && choices.Count > 0 ? choices : DefaultChoices();
        }

        private static IEnumerable<TutorialChoice> DefaultChoices()
        {
            yield return new TutorialChoice("CONTROLS", "TRAINING", "MOVEMENT\nWASD          Move\nSHIFT         Sprint\nMOUSE         Aim\n\nCOMBAT\nLMB           Fire weapon\nRMB           Scan enemy\nSPACE         Use scanned ability\n\nINTERACTION\nE             Interact\n\nOTHER\nESC           Pause");
            yield return new TutorialChoice("OBJECTIVE", "MISSION BRIEFING", "> Clear hostile entities from each wave area\n> Collect keycards to unlock doors\n> Navigate through rooms to reach the exit\n\nYour armor auto-recharges after 5 seconds of not taking damage.");
            yield return new TutorialChoice("TIPS", "FIELD TIPS", "> Scan enemies to learn their abilities and charge your special weapon\n> Watch for damage direction indicators on your HUD");
        }

        private void ShowChoice(TutorialChoice choice)
        {
            string title = string.IsNullOrWhiteSpace(choice.title) ? "UNTITLED" : choice.title;

            _terminal.Clear();
            _terminal.SetStatus("READY");
            _terminal.PrintSystem(title);

            // Topics with no events show a warning instead.
            if (choice.events == null || choice.events.Count == 0)
            {
                _terminal.PrintWarning("No events recorded.");
                _terminal.AddSeparator();
            }
            else
            {
                for (int i = 0; i < choice.events.Count; i++)
                {
                    TerminalEvent terminalEvent = choice.events[i];
                    // Blank dates and texts are replaced with placeholders.
                    string eventDate = string.IsNullOrWhiteSpace(terminalEvent.date) ? "UNKNOWN DATE" : terminalEvent.date;
                    string eventText = string.IsNullOrWhiteSpace(terminalEvent.eventText) ? "No event text recorded." : terminalEvent.eventText;
                    _terminal.PrintSystem($"[{eventDate}]");
                    _terminal.Print(eventText);

                    // Separators go between events, plus one after the loop. Example: 3 events
                    // give 2 inside the loop and 1 after, 3 in all.
                    if (i < choice.events.Count - 1)
                    {
                        _terminal.AddSeparator();
                    }
                }

                _terminal.AddSeparator();
            }

            _terminal.AddBottomChoices(
                ("BACK", ShowMainMenu),
                ("CLOSE", Close)
            );
            // Scrolled to the top after output so long topics are read from the start.
            _terminal.ScrollToTop();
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
