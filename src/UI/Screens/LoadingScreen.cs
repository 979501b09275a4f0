/*
 * Shows a loading panel with a progress bar, a percent readout and a status line that cycles
 * through three fixed messages. Show resets the progress to zero and starts the cycle,
 * UpdateProgress sets a fraction in between, and Hide stops the cycle.
 */
using UnityEngine;
using UnityEngine.UIElements;
using UI.Components;

namespace UI.Screens
{
    public class LoadingScreen : UIScreen
    {
        private static readonly string[] StatusMessages =
        {
            "ESTABLISHING LINK...",
            "DECRYPTING SIGNAL...",
            "LOADING SECTOR DATA..."
        };

        private readonly Label _statusLabel;
        private readonly Bar _progressBar;
        private readonly Label _percentLabel;
        /// <summary>
        /// Holds the most recently scheduled rotation step so Hide can pause it.
        /// </summary>
        private IVisualElementScheduledItem _rotateTask;
        private int _messageIndex;

        public LoadingScreen() : base("loading-screen")
        {
            var container = new VisualElement();
            container.AddToClassList("loading-screen__container");

            _statusLabel = new Label(StatusMessages[0]);
            _statusLabel.AddToClassList("loading-screen__status");
            container.Add(_statusLabel);

            _progressBar = new Bar { Label = "" };
            _progressBar.AddToClassList("loading-screen__bar");
            container.Add(_progressBar);

            _percentLabel = new Label("0%");
            _percentLabel.AddToClassList("loading-screen__percent");
            container.Add(_percentLabel);

            Add(container);
        }

        public override void Show()
        {
            base.Show();
            _messageIndex = 0;
            UpdateProgress(0f);
            RotateMessage();
        }

        public void UpdateProgress(float progress)
        {
            _progressBar.Value = progress;
            // Example: the fraction is multiplied by 100 and truncated, not rounded, so 0.999
            // shows "99%".
            _percentLabel.text = $"{(int)(progress * 100)}%";
        }

        public override void Hide()
        {
            base.Hide();
            _rotateTask?.Pause();
            _rotateTask = null;
        }

        private void RotateMessage()
        {
            // The modulo wraps the growing index; for example, index 4 shows message 1.
            _statusLabel.text = StatusMessages[_messageIndex % StatusMessages.Length];
            _messageIndex++;
            // Each call schedules its own next run 1200 ms later, which forms a chain that
            // continues until Hide pauses the pending item.
            _rotateTask = schedule.Execute(RotateMessage);
            _rotateTask.ExecuteLater(1200);
        }
    }
}
