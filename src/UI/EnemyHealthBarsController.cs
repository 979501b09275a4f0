/*
 * Shows a health and optional armor bar over each enemy that takes damage. The bars are built in
 * code as UI Toolkit elements and placed in the HUD's enemy-bars layer. Global Health events drive
 * them: a change on an enemy creates or refreshes its bar and restarts its timer, and a death
 * removes the bar at once. Each LateUpdate projects every bar's anchor above its target into panel
 * space, starts the fade after visibleSeconds and drops the bar after visibleSeconds plus
 * fadeSeconds. The Health-keyed dictionary is the state that events, creation and the per-frame
 * pass all share.
 */
using System.Collections.Generic;
using Enemy;
using UnityEngine;
using UnityEngine.UIElements;

namespace UI {
    /// <summary>
    /// Damage-only enemy HP bars (+ armor on top). Hidden at full HP; shown when someone hits, fades out
    /// after <see cref="visibleSeconds"/> and goes away. Bars sit above each enemy's head every LateUpdate.
    /// Spawned into the gameplay HUD's enemy-bars layer.
    /// </summary>
    [RequireComponent(typeof(HUDController))]
    public class EnemyHealthBarsController : MonoBehaviour {
        [SerializeField] private float visibleSeconds   = 4f;   // how long after a hit the bar stays at full opacity
        [SerializeField] private float fadeSeconds      = 0.5f; // ...then this much to fade out before it disappears
        [SerializeField] private float worldHeightPadding = 0.4f; // gap above the tallest renderer point

        private Camera _camera;
        /// <summary>
        /// One bar per Health; every path that detaches a Root also removes its key.
        /// </summary>
        private readonly Dictionary<Health, BarEntry> _bars = new Dictionary<Health, BarEntry>();
        /// <summary>
        /// Reused each frame to collect keys to drop, since removing from the dictionary while
        /// enumerating it would throw.
        /// </summary>
        private readonly List<Health> _toRemove = new List<Health>();

        private void OnEnable() {
            Health.OnAnyHealthChanged += OnAnyHealthChanged;
            Health.OnAnyDeath += OnAnyDeath;
        }

        private void OnDisable() {
            Health.OnAnyHealthChanged -= OnAnyHealthChanged;
            Health.OnAnyDeath -= OnAnyDeath;
            // Tear everything down so bars don't linger if the HUD scene is torn off.
            foreach (BarEntry e in _bars.Values) e.Root.RemoveFromHierarchy();
            _bars.Clear();
        }

        private void OnDestroy() {
            // Failsafe in case OnDisable didn't run before destroy.
            Health.OnAnyHealthChanged -= OnAnyHealthChanged;
            Health.OnAnyDeath -= OnAnyDeath;
        }

        /// <summary>
        /// Null while no HUDController instance, screen or layer exists, and callers then create no
        /// bar.
        /// </summary>
        private VisualElement Layer => HUDController.Instance?.HudScreen?.EnemyBarsLayer;

        private void OnAnyHealthChanged(Health health, HealthChangedArgs args) {
            // Only objects that also carry an Enemy component get a bar; other Health owners are
            // ignored.
            if (health == null || !health.TryGetComponent<Enemy.Enemy>(out _)) return;

            // The 0.01 tolerance counts values a hair below the maximum as full, e.g. 99.995 of
            // 100; armor must also be full, so a hit that only strips armor still shows a bar.
            bool full = args.CurrentHealth >= args.MaxHealth - 0.01f && args.CurrentArmor >= args.MaxArmor - 0.01f;

            // Don't spawn a bar for healing/refresh at full HP when we don't already have one.
            if (!_bars.TryGetValue(health, out BarEntry entry)) {
                // A full-health change creates no bar, but if a bar already exists, any change,
                // healing included, restarts its timer below.
                if (full) return;
                VisualElement layer = Layer;
                if (layer == null) return;
                entry = CreateBar(health);
                _bars[health] = entry;
                layer.Add(entry.Root);
            }

            // Restarting the timer and clearing the fading class brings a fading bar back to full
            // opacity for another visibleSeconds.
            entry.LastDamageTime = Time.time;
            if (entry.Fading) {
                entry.Fading = false;
                entry.Root.RemoveFromClassList("enemy-bar--fading");
            }

            // Width is a clamped percentage, e.g. 30 of 120 HP gives 25%; a zero MaxHealth shows
            // an empty bar instead of dividing by zero.
            float healthFrac = args.MaxHealth > 0 ? (args.CurrentHealth / args.MaxHealth) : 0f;
            entry.HealthFill.style.width = Length.Percent(Mathf.Clamp01(healthFrac) * 100f);

            // Enemies without armor get a collapsed armor strip, so it takes no layout space.
            if (args.MaxArmor > 0) {
                entry.ArmorBg.style.display = DisplayStyle.Flex;
                float armorFrac = args.CurrentArmor / args.MaxArmor;
                entry.ArmorFill.style.width = Length.Percent(Mathf.Clamp01(armorFrac) * 100f);
            } else {
                entry.ArmorBg.style.display = DisplayStyle.None;
            }
        }

        private void OnAnyDeath(Health health) {
            // Deaths of Health objects without a bar are ignored.
            if (health == null || !_bars.TryGetValue(health, out BarEntry entry)) return;
            entry.Root.RemoveFromHierarchy();
            _bars.Remove(health);
        }

        private BarEntry CreateBar(Health health) {
            VisualElement root = new VisualElement();
            root.AddToClassList("enemy-bar");
            // Every element ignores picking, so the bars never catch pointer input.
            root.pickingMode = PickingMode.Ignore;

            VisualElement armorBg = new VisualElement();
            armorBg.AddToClassList("enemy-bar__armor-bg");
            armorBg.pickingMode = PickingMode.Ignore;
            VisualElement armorFill = new VisualElement();
            armorFill.AddToClassList("enemy-bar__armor-fill");
            armorFill.pickingMode = PickingMode.Ignore;
            armorBg.Add(armorFill);
            root.Add(armorBg);

            VisualElement healthBg = new VisualElement();
            healthBg.AddToClassList("enemy-bar__health-bg");
            healthBg.pickingMode = PickingMode.Ignore;
            VisualElement healthFill = new VisualElement();
            healthFill.AddToClassList("enemy-bar__health-fill");
            healthFill.pickingMode = PickingMode.Ignore;
            healthBg.Add(healthFill);
            root.Add(healthBg);

            float heightOffset = 2f; // fallback if there's no renderer
            Renderer r = health.GetComponentInChildren<Renderer>();
            if (r != null) {
                // Measured once at creation from the first child renderer's bounds: a top at y
                // 3.1, a pivot at y 1.0 and padding of 0.4 give 2.5.
                heightOffset = (r.bounds.max.y - health.transform.position.y) + worldHeightPadding;
            }

            return new BarEntry {
                Root = root,
                ArmorBg = armorBg,
                ArmorFill = armorFill,
                HealthFill = healthFill,
                Target = health.transform,
                HeightOffset = heightOffset,
                LastDamageTime = Time.time,
            };
        }

        private void LateUpdate() {
            // Skips the Camera.main lookup while no bars exist; the camera is cached after the
            // first successful lookup.
            if (_bars.Count == 0) return;
            if (_camera == null) {
                _camera = Camera.main;
                if (_camera == null) return;
            }

            _toRemove.Clear();
            foreach (KeyValuePair<Health, BarEntry> pair in _bars) {
                Health h = pair.Key;
                BarEntry entry = pair.Value;

                // Unity's null check catches destroyed enemies whose bars OnAnyDeath didn't
                // remove.
                if (h == null || entry.Target == null) {
                    entry.Root.RemoveFromHierarchy();
                    _toRemove.Add(h);
                    continue;
                }

                float elapsed = Time.time - entry.LastDamageTime;
                // With the defaults of 4 and 0.5, a bar gets the fading class 4.2 s after the last
                // change and is removed at 4.6 s.
                if (elapsed > visibleSeconds + fadeSeconds) {
                    entry.Root.RemoveFromHierarchy();
                    _toRemove.Add(h);
                    continue;
                }
                // The Fading flag makes sure the class is added once per fade rather than every
                // frame.
                if (elapsed > visibleSeconds && !entry.Fading) {
                    entry.Fading = true;
                    entry.Root.AddToClassList("enemy-bar--fading");
                }

                // An element not yet attached to a panel can't be projected, so it is skipped this
                // frame.
                IPanel panel = entry.Root.panel;
                if (panel == null) continue;
                Vector3 worldPos = entry.Target.position + Vector3.up * entry.HeightOffset;
                Vector2 panelPos = RuntimePanelUtils.CameraTransformWorldToPanel(panel, worldPos, _camera);
                // Subtracting half the resolved width centres the bar on the anchor, and its top
                // edge sits at the anchor's height.
                entry.Root.style.left = panelPos.x - entry.Root.resolvedStyle.width / 2f;
                entry.Root.style.top  = panelPos.y;
            }
            foreach (Health h in _toRemove) _bars.Remove(h);
        }

        /// <summary>
        /// Holds the elements that health changes update, the target and offset used for placement,
        /// and the timing fields that drive fading and removal.
        /// </summary>
        private class BarEntry {
            public VisualElement Root;
            public VisualElement ArmorBg;
            public VisualElement ArmorFill;
            public VisualElement HealthFill;
            public Transform     Target;
            public float         HeightOffset;
            public float         LastDamageTime;
            public bool          Fading;
        }
    }
}
