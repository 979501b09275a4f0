using UnityEngine;
using UnityEngine.UIElements;

namespace UI.Components
{
    // Отображает направленный красный вектор урона.
    public class DamageDirectionIndicator : VisualElement
    {
        /// <summary>
        /// At most four markers show at once; a fifth hit reuses the oldest slot.
        /// </summary>
        private const int MAX_INDICATORS = 4;
        private const long FADE_DURATION_MS = 1200;
        
        private readonly VisualElement[] _indicators;
        private readonly IVisualElementScheduledItem[] _hideTimers = new IVisualElementScheduledItem[MAX_INDICATORS];
        private int _nextIndex;

        public DamageDirectionIndicator()
        {
            AddToClassList("damage-direction");
            // Ignores pointer picking so the overlay never blocks clicks to elements beneath it.
            pickingMode = PickingMode.Ignore;

            _indicators = new VisualElement[MAX_INDICATORS];
            for (int i = 0; i < MAX_INDICATORS; i++)
            {
                var indicator = new VisualElement();
                indicator.AddToClassList("damage-direction__indicator");
                Add(indicator);
                _indicators[i] = indicator;
            }
        }

        // Показывает направление урона, передавая мировые координаты источника урона.
        public void ShowDamageFrom(Vector3 sourceWorldPos, Transform playerTransform)
        {
            var cam = Camera.main;
            // With no main camera nothing is shown.
            if (cam == null) return;

            // Считаем угол игрока к камере в проекции.
            var camForward = cam.transform.forward;
            // Flattened to the horizontal plane so camera pitch does not bias the direction.
            camForward.y = 0; // Проекция на горизонталь.
            camForward.Normalize();

            var camRight = cam.transform.right;
            camRight.y = 0;
            camRight.Normalize();

            var toSource = sourceWorldPos - playerTransform.position;
            toSource.y = 0;
            // If the source sits directly above or below the player, this becomes zero, both dots
            // are 0 and the left marker is chosen.
            toSource.Normalize();

            // Рассчитываем направление.
            var dotForward = Vector3.Dot(camForward, toSource);   // up ~1 (toward center forward) or ~-1 (behind)
            var dotRight = Vector3.Dot(camRight, toSource);       // right ~1 or ~-1 (left)

            // Round-robin slot; for example, the sixth hit (index 5) uses slot 1.
            int slot = _nextIndex % MAX_INDICATORS;
            var indicator = _indicators[slot];
            _nextIndex++;

            // Сначала снимаем все направления.
            indicator.RemoveFromClassList("damage-direction__indicator--top");
            indicator.RemoveFromClassList("damage-direction__indicator--bottom");
            indicator.RemoveFromClassList("damage-direction__indicator--left");
            indicator.RemoveFromClassList("damage-direction__indicator--right");

            // Четыре направления: вверх/вниз/влево/вправо.
            if (Mathf.Abs(dotForward) > Mathf.Abs(dotRight))
            {
                // Forward/Backward dominates
                indicator.AddToClassList(dotForward < 0
                    ? "damage-direction__indicator--bottom" // behind
                    : "damage-direction__indicator--top");   // ahead
            }
            else
            {
                // Left/Right dominates
                indicator.AddToClassList(dotRight > 0
                    ? "damage-direction__indicator--right"
                    : "damage-direction__indicator--left");
            }

            // The visible class is removed and re-added on the next tick to restart the fade when
            // a slot is reused; the slot's earlier hide is cancelled so it cannot cut the new fade short.
            indicator.RemoveFromClassList("damage-direction__indicator--visible");
            _hideTimers[slot]?.Pause();
            indicator.schedule.Execute(() =>
            {
                indicator.AddToClassList("damage-direction__indicator--visible");
                (_hideTimers[slot] = indicator.schedule.Execute(() =>
                {
                    indicator.RemoveFromClassList("damage-direction__indicator--visible");
                })).ExecuteLater(FADE_DURATION_MS);
            });
        }
    }
}
