/*
 * Builds a scrolling text-terminal view over the UIDocument's visual tree. OnEnable looks up the
 * named output, bottom-actions and chrome elements, configures the scroll view, hides the bottom
 * panel and prints startup lines. The public methods then append styled labels, buttons, numbered
 * choice rows, separators and progress bars to the output, or set the chrome labels. Lines,
 * buttons, choices and progress bars also request a deferred scroll to the bottom, and each button
 * routes its click through one helper that plays the optional click sound before the caller's
 * action.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

namespace UI.Terminal
{
    [RequireComponent(typeof(UIDocument))]
    public class TerminalController : MonoBehaviour
    {
        [SerializeField] private string terminalTitle = "TERMINAL v2.4.1";
        /// <summary>
        /// Min only limits inspector input; OnValidate clamps again in code.
        /// </summary>
        [SerializeField, Min(1f)] private float terminalOutputFontSize = 11f;
        [SerializeField, Min(1f)] private float terminalChromeFontSize = 10f;

        /// <summary>
        /// When false, additions leave the scroll position alone; ScrollToTop ignores this flag.
        /// </summary>
        public bool AutoScroll { get; set; } = true;

        private UIDocument _document;
        private ScrollView _output;
        private VisualElement _bottomActions;
        private Label _titleLabel;
        private Label _statusLabel;
        private Label _hintLabel;
        private Label _inputLabel;
        private Label _promptLabel;
        private AudioSource _buttonClickAudioSource;

        private void OnEnable()
        {
            _document = GetComponent<UIDocument>();
            var root = _document.rootVisualElement;

            _output = root.Q<ScrollView>("terminal-output");
            _bottomActions = root.Q<VisualElement>("terminal-bottom-actions");
            _titleLabel = root.Q<Label>("terminal-title");
            _statusLabel = root.Q<Label>("terminal-status");
            _hintLabel = root.Q<Label>("terminal-hint");
            _inputLabel = root.Q<Label>("terminal-input");
            // The prompt is found by its terminal-prompt class instead of by name, taking the
            // first match.
            _promptLabel = root.Q<Label>(null, "terminal-prompt");

            // Any queried element may be absent from the tree; every method that uses one checks
            // it for null and otherwise does nothing.
            if (_output != null)
            {
                _output.verticalScrollerVisibility = ScrollerVisibility.Auto;
                _output.horizontalScrollerVisibility = ScrollerVisibility.Hidden;
                _output.mouseWheelScrollSize = 18f;
                _output.touchScrollBehavior = ScrollView.TouchScrollBehavior.Elastic;
            }

            if (_titleLabel != null)
            {
                _titleLabel.text = terminalTitle;
            }

            ApplyChromeFontSize();
            HideBottomActions();

            // Printed every time the component is enabled.
            PrintSystem("System initialized");
            PrintSystem("Protocol X14 uplink active");
            Print("Awaiting input...");
        }

        /// <summary>
        /// All line kinds share terminal-line; the variants add one modifier class, so their look
        /// comes from the stylesheet.
        /// </summary>
        public void Print(string text) => AddLine(text, "terminal-line");
        public void PrintSystem(string text) => AddLine(text, "terminal-line", "terminal-line--system");
        public void PrintError(string text) => AddLine(text, "terminal-line", "terminal-line--error");
        public void PrintSuccess(string text) => AddLine(text, "terminal-line", "terminal-line--success");
        public void PrintWarning(string text) => AddLine(text, "terminal-line", "terminal-line--warning");

        public void SetStatus(string status)
        {
            if (_statusLabel != null) _statusLabel.text = status;
        }

        public void SetHint(string hint)
        {
            if (_hintLabel != null) _hintLabel.text = hint;
        }

        public void SetInput(string text)
        {
            if (_inputLabel != null) _inputLabel.text = text;
        }

        public void SetButtonClickAudioSource(AudioSource audioSource)
        {
            _buttonClickAudioSource = audioSource;
        }

        /// <summary>
        /// Resets the scroll offset immediately, empties the bottom panel and hides it until
        /// AddBottomChoices shows it again.
        /// </summary>
        public void Clear()
        {
            _output?.Clear();
            if (_output != null)
            {
                _output.scrollOffset = Vector2.zero;
            }
            _bottomActions?.Clear();
            HideBottomActions();
        }

        /// <summary>
        /// Returns null when there is no output element. A variant "x" adds terminal-button--x
        /// alongside the base class.
        /// </summary>
        public Button AddButton(string label, System.Action onClick, string variant = null)
        {
            if (_output == null) return null;
            var btn = new Button(() => InvokeWithClickAudio(onClick)) { text = label };
            btn.AddToClassList("terminal-button");
            ApplyOutputFontSize(btn);
            if (!string.IsNullOrEmpty(variant))
            {
                btn.AddToClassList($"terminal-button--{variant}");
            }
            _output.Add(btn);
            ScrollToBottom();
            return btn;
        }

        public void AddChoice(int number, string label, System.Action onClick)
        {
            if (_output == null) return;
            _output.Add(CreateChoiceRow(number, label, onClick));
            ScrollToBottom();
        }

        /// <summary>
        /// Rows are numbered from 1 in argument order inside one container. Without an output
        /// element the container is built and then discarded.
        /// </summary>
        public void AddChoices(params (string label, System.Action onClick)[] choices)
        {
            var container = new VisualElement();
            container.AddToClassList("terminal-choices");
            for (int i = 0; i < choices.Length; i++)
            {
                var (label, onClick) = choices[i];
                container.Add(CreateChoiceRow(i + 1, label, onClick));
            }
            _output?.Add(container);
            ScrollToBottom();
        }

        /// <summary>
        /// Replaces any previous bottom choices rather than appending, then shows the panel;
        /// numbering restarts at 1 and no scroll is requested.
        /// </summary>
        public void AddBottomChoices(params (string label, System.Action onClick)[] choices)
        {
            if (_bottomActions == null) return;

            _bottomActions.Clear();
            _bottomActions.style.display = DisplayStyle.Flex;

            for (int i = 0; i < choices.Length; i++)
            {
                var (label, onClick) = choices[i];
                _bottomActions.Add(CreateChoiceRow(i + 1, label, onClick));
            }
        }

        public void AddSeparator()
        {
            if (_output == null) return;
            var sep = new VisualElement();
            sep.AddToClassList("terminal-separator");
            _output.Add(sep);
        }

        /// <summary>
        /// Returns the fill element for later SetProgress calls; initialValue is a 0..1 fraction,
        /// so 0.4 gives 40% width, but unlike SetProgress it is not clamped.
        /// </summary>
        public VisualElement AddProgressBar(float initialValue = 0f)
        {
            if (_output == null) return null;
            var container = new VisualElement();
            container.AddToClassList("terminal-progress");
            var fill = new VisualElement();
            fill.AddToClassList("terminal-progress__fill");
            fill.style.width = Length.Percent(initialValue * 100f);
            container.Add(fill);
            _output.Add(container);
            ScrollToBottom();
            return fill;
        }

        /// <summary>
        /// Static, so callers need only the fill element; 1.3 is clamped to 100% and -0.2 to 0%.
        /// </summary>
        public static void SetProgress(VisualElement fill, float value)
        {
            if (fill != null)
                fill.style.width = Length.Percent(Mathf.Clamp01(value) * 100f);
        }

        private void ScrollToBottom()
        {
            if (!AutoScroll) return;
            // Deferred through the element's scheduler so the content height is read on a later
            // update, after the element just added has been laid out.
            _output?.schedule.Execute(() =>
            {
                _output.scrollOffset = new Vector2(0f, _output.contentContainer.layout.height);
            });
        }

        public void ScrollToTop()
        {
            _output?.schedule.Execute(() =>
            {
                _output.scrollOffset = Vector2.zero;
            });
        }

        /// <summary>
        /// Builds a button holding a [n] prefix label and a text label; both labels ignore picking
        /// so clicks on the text reach the button.
        /// </summary>
        private Button CreateChoiceRow(int number, string label, System.Action onClick)
        {
            var btn = new Button(() => InvokeWithClickAudio(onClick));
            btn.AddToClassList("terminal-choice");

            var prefix = new Label($"[{number}]");
            prefix.AddToClassList("terminal-choice__prefix");
            prefix.pickingMode = PickingMode.Ignore;
            ApplyOutputFontSize(prefix);
            btn.Add(prefix);

            var text = new Label(label);
            text.AddToClassList("terminal-choice__label");
            text.pickingMode = PickingMode.Ignore;
            ApplyOutputFontSize(text);
            btn.Add(text);

            return btn;
        }

        private void HideBottomActions()
        {
            if (_bottomActions != null)
            {
                _bottomActions.style.display = DisplayStyle.None;
            }
        }

        /// <summary>
        /// The sound plays before the action, and a null action still plays it.
        /// </summary>
        private void InvokeWithClickAudio(System.Action onClick)
        {
            if (_buttonClickAudioSource != null)
            {
                _buttonClickAudioSource.Play();
            }

            onClick?.Invoke();
        }

        private void AddLine(string text, params string[] classes)
        {
            if (_output == null) return;
            var label = new Label(text);
            // Callers pass terminal-line first and at most one modifier after it.
            foreach (var cls in classes) label.AddToClassList(cls);
            ApplyOutputFontSize(label);
            _output.Add(label);
            ScrollToBottom();
        }

        private void ApplyOutputFontSize(TextElement element)
        {
            if (element != null)
            {
                element.style.fontSize = terminalOutputFontSize;
            }
        }

        private void ApplyChromeFontSize()
        {
            ApplyChromeFontSize(_titleLabel);
            ApplyChromeFontSize(_promptLabel);
            ApplyChromeFontSize(_inputLabel);
            ApplyChromeFontSize(_statusLabel);
            ApplyChromeFontSize(_hintLabel);
        }

        private void ApplyChromeFontSize(TextElement element)
        {
            if (element != null)
            {
                element.style.fontSize = terminalChromeFontSize;
            }
        }

        /// <summary>
        /// Runs in the editor when inspector values change, possibly before OnEnable has queried
        /// the elements, in which case nothing is restyled.
        /// </summary>
        private void OnValidate()
        {
            terminalOutputFontSize = Mathf.Max(1f, terminalOutputFontSize);
            terminalChromeFontSize = Mathf.Max(1f, terminalChromeFontSize);
            ApplyChromeFontSize();

            if (_output == null) return;

            // Query<TextElement> matches labels and buttons, including choice rows and their inner
            // labels, so every existing output element picks up the new size; ToList snapshots the
            // matches first.
            foreach (var textElement in _output.Query<TextElement>().ToList())
            {
                ApplyOutputFontSize(textElement);
            }
        }
    }
}
