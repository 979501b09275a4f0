/*
 * Builds a HUD element with a bracketed "HOSTILE WAVE" header, a large wave number and a progress
 * bar with a "current/total" label. SetWave updates all three from two integers. Show and Hide
 * toggle display.
 */
using UnityEngine.UIElements;

namespace UI.Components
{
    [UxmlElement]
    public partial class WaveCounter : VisualElement
    {
        readonly Label _tagLabel;
        readonly Label _waveLabel;
        readonly VisualElement _progressTrack;
        readonly VisualElement _progressFill;
        readonly Label _progressLabel;

        public WaveCounter()
        {
            AddToClassList("wave-counter");

            // ── Header: [ HOSTILE WAVE ] ─────────────────────────────
            var header = new VisualElement();
            header.AddToClassList("wave-counter__header");

            var leftBracket = new VisualElement();
            leftBracket.AddToClassList("wave-counter__bracket");
            leftBracket.AddToClassList("wave-counter__bracket--left");
            header.Add(leftBracket);

            _tagLabel = new Label("HOSTILE WAVE");
            _tagLabel.AddToClassList("wave-counter__tag");
            header.Add(_tagLabel);

            var rightBracket = new VisualElement();
            rightBracket.AddToClassList("wave-counter__bracket");
            rightBracket.AddToClassList("wave-counter__bracket--right");
            header.Add(rightBracket);

            Add(header);

            // ── Wave number ──────────────────────────────────────────
            _waveLabel = new Label();
            _waveLabel.AddToClassList("wave-counter__number");
            Add(_waveLabel);

            // ── Progress bar ─────────────────────────────────────────
            var progressRow = new VisualElement();
            progressRow.AddToClassList("wave-counter__progress-row");

            _progressTrack = new VisualElement();
            _progressTrack.AddToClassList("wave-counter__track");

            _progressFill = new VisualElement();
            _progressFill.AddToClassList("wave-counter__fill");
            // The fill sits inside the track, so its percent width is relative to the track.
            _progressTrack.Add(_progressFill);

            progressRow.Add(_progressTrack);

            _progressLabel = new Label();
            _progressLabel.AddToClassList("wave-counter__progress-label");
            progressRow.Add(_progressLabel);

            Add(progressRow);
        }

        public void SetWave(int current, int total)
        {
            _waveLabel.text = $"{current}";
            _progressLabel.text = $"{current}/{total}";

            // With current 3 and total 5, pct is 60. A total of zero gives 0 and avoids dividing
            // by zero. Values are not clamped, so current greater than total yields more than 100.
            float pct = total > 0 ? (float)current / total * 100f : 0f;
            _progressFill.style.width = Length.Percent(pct);
        }

        public void Show() => style.display = DisplayStyle.Flex;
        /// <summary>
        /// Display None removes the element from layout rather than just making it transparent.
        /// </summary>
        public void Hide() => style.display = DisplayStyle.None;
    }
}
