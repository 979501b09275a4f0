/*
 * Shows one boss health bar in the HUD's enemy bars layer while boss combat is active. Update
 * watches BossWaveArea.IsBossCombatActive for edges: a rising edge searches for an in-combat enemy
 * whose name contains "Boss" and shows it, and a falling edge hides the bar. Static Health events
 * write the tracked boss's health fraction into _displayHp, and Update eases _delayedHp toward it
 * so the gap between the two is drawn as a trailing segment. The element tree is built on the
 * first ShowBoss and only once the bars layer exists, so no boss is tracked before then.
 */
using Enemy;
using UnityEngine;
using UnityEngine.UIElements;

namespace UI
{
    [RequireComponent(typeof(HUDController))]
    public class BossHealthBarController : MonoBehaviour
    {
        private const string BossBarClassName = "boss-healthbar";
        private const string VisibleClassName = "boss-healthbar--visible";

        /// <summary>
        /// Divisor of the per-frame Lerp factor in Update, so a smaller value drains the delayed
        /// bar faster.
        /// </summary>
        [SerializeField] private float drainSpeed = 0.4f;

        private VisualElement _root;
        private Label _nameLabel;
        private VisualElement _fill;
        private VisualElement _delayed;
        /// <summary>
        /// Segment drawn from the fill's right edge to the delayed bar's right edge.
        /// </summary>
        private VisualElement _trailing;
        private Label _hpText;

        private Health _bossHealth;
        private string _bossName;
        /// <summary>
        /// A value of -1 means unset, and Update then seeds the delayed value from the displayed
        /// one.
        /// </summary>
        private float _displayHp = -1f;
        private float _delayedHp = -1f;
        /// <summary>
        /// Last frame's combat flag, used to detect edges. Seeding it in OnEnable means enabling
        /// during combat is not a rising edge, so a boss health change has to pick up the boss
        /// instead.
        /// </summary>
        private bool _wasBossCombatActive;

        private void OnEnable()
        {
            Health.OnAnyHealthChanged += OnAnyHealthChanged;
            Health.OnAnyDeath += OnAnyDeath;
            _wasBossCombatActive = BossWaveArea.IsBossCombatActive;
        }

        private void OnDisable()
        {
            Health.OnAnyHealthChanged -= OnAnyHealthChanged;
            Health.OnAnyDeath -= OnAnyDeath;
            // Hides the bar, so it starts hidden after being enabled again.
            ClearBoss();
        }

        private void OnDestroy()
        {
            Health.OnAnyHealthChanged -= OnAnyHealthChanged;
            Health.OnAnyDeath -= OnAnyDeath;
        }

        /// <summary>
        /// Null while there is no HUDController instance or its screen or layer is not set.
        /// </summary>
        private VisualElement Layer => HUDController.Instance?.HudScreen?.EnemyBarsLayer;

        private void FindAndShowBoss()
        {
            // The search order is unsorted, so when several enemies match, the first returned
            // wins.
            foreach (Enemy.Enemy e in FindObjectsByType<Enemy.Enemy>(FindObjectsSortMode.None))
            {
                // Case-insensitive substring test, so "MiniBoss" also matches.
                if (e.EnemyName.Contains("Boss", System.StringComparison.OrdinalIgnoreCase) && e.isInCombat)
                {
                    Health h = e.GetComponent<Health>();
                    if (h != null)
                    {
                        ShowBoss(h, e.EnemyName);
                        return;
                    }
                }
            }
        }

        private void OnAnyHealthChanged(Health health, HealthChangedArgs args)
        {
            if (health == null)
            {
                return;
            }

            Enemy.Enemy enemy = health.GetComponent<Enemy.Enemy>();
            if (enemy == null) return;
            if (!enemy.EnemyName.Contains("Boss", System.StringComparison.OrdinalIgnoreCase)) return;

            // No boss tracked yet: try to acquire one, but only during boss combat.
            if (_bossHealth == null)
            {
                if (!BossWaveArea.IsBossCombatActive)
                {
                    return;
                }
                FindAndShowBoss();
                // No boss shown for this health (none found, another found, or no UI yet).
                if (_bossHealth != health) return;
            }
            else if (_bossHealth != health)
            {
                return;
            }

            // A zero or negative max is treated as 1. Example: 350 of 500 gives 0.7.
            float max = args.MaxHealth > 0 ? args.MaxHealth : 1f;
            float newHp = Mathf.Clamp01(args.CurrentHealth / max);
            // Update sets the fill width straight from this value each frame, so the fill jumps
            // while the delayed bar lags behind.
            _displayHp = newHp;

            // Rounding up shows 0.3 HP as "1" instead of "0".
            _hpText.text = $"{Mathf.CeilToInt(args.CurrentHealth)} / {Mathf.CeilToInt(args.MaxHealth)}";
        }

        private void OnAnyDeath(Health health)
        {
            if (health == _bossHealth)
            {
                // Only drops the reference. The bar stays on screen, frozen, because Update stops
                // redrawing until ClearBoss hides it.
                _bossHealth = null;
            }
        }

        private void ShowBoss(Health health, string bossName)
        {
            _bossHealth = health;
            _bossName = bossName;

            if (_root == null)
            {
                BuildUI();
                // No bars layer yet: nothing is shown, and a later health change tries again.
                if (_root == null) { _bossHealth = null; return; }
            }

            _nameLabel.text = bossName.ToUpperInvariant();

            // Reset to full so a new boss does not inherit the previous boss's drain. The text
            // stays blank until the first health change.
            _displayHp = 1f;
            _delayedHp = 1f;
            _fill.style.width = Length.Percent(100f);
            _delayed.style.width = Length.Percent(100f);
            _trailing.style.width = Length.Percent(0f);
            _hpText.text = "";

            _root.RemoveFromClassList(VisibleClassName);
            _root.AddToClassList(VisibleClassName);
            _root.style.display = DisplayStyle.Flex;
        }

        private void ClearBoss()
        {
            // Nothing to do when no boss is tracked and no UI has been built.
            if (_bossHealth == null && _root == null) return;

            _bossHealth = null;
            _bossName = null;

            if (_root != null)
            {
                _root.RemoveFromClassList(VisibleClassName);
                _root.style.display = DisplayStyle.None;
            }
        }

        private void BuildUI()
        {
            VisualElement layer = Layer;
            // Leaves _root null, which ShowBoss checks to give up.
            if (layer == null) return;

            _root = new VisualElement();
            _root.AddToClassList(BossBarClassName);
            // Ignore keeps the bar from receiving pointer events.
            _root.pickingMode = PickingMode.Ignore;
            _root.style.display = DisplayStyle.None;

            _nameLabel = new Label("");
            _nameLabel.AddToClassList("boss-healthbar__name");
            _root.Add(_nameLabel);

            VisualElement barBg = new VisualElement();
            barBg.AddToClassList("boss-healthbar__bg");
            barBg.pickingMode = PickingMode.Ignore;
            
            // Siblings are added as trailing, delayed, fill, so the fill is drawn on top.
            _trailing = new VisualElement();
            _trailing.AddToClassList("boss-healthbar__trailing");
            _trailing.pickingMode = PickingMode.Ignore;
            barBg.Add(_trailing);

            _delayed = new VisualElement();
            _delayed.AddToClassList("boss-healthbar__delayed");
            _delayed.pickingMode = PickingMode.Ignore;
            barBg.Add(_delayed);

            _fill = new VisualElement();
            _fill.AddToClassList("boss-healthbar__fill");
            _fill.pickingMode = PickingMode.Ignore;
            barBg.Add(_fill);

            _root.Add(barBg);

            _hpText = new Label("");
            _hpText.AddToClassList("boss-healthbar__hp-text");
            _root.Add(_hpText);

            layer.Add(_root);
        }

        private void Update()
        {
            bool isBossCombatActive = BossWaveArea.IsBossCombatActive;
            if (isBossCombatActive && !_wasBossCombatActive)
            {
                FindAndShowBoss();
            }
            else if (!isBossCombatActive && _wasBossCombatActive)
            {
                ClearBoss();
            }
            _wasBossCombatActive = isBossCombatActive;

            // Only rising and falling edges run without a tracked boss.
            if (_bossHealth == null || _root == null) return;

            if (_delayedHp < 0f) _delayedHp = _displayHp;

            // Within 0.002 the value snaps, so the Lerp does not creep toward the target forever.
            if (Mathf.Abs(_delayedHp - _displayHp) > 0.002f)
            {
                // Example: delayed 1.0, display 0.7, deltaTime 0.016, drainSpeed 0.4 gives t =
                // 0.04, so delayed becomes 0.988.
                _delayedHp = Mathf.Lerp(_delayedHp, _displayHp,
                    Time.deltaTime / drainSpeed);
            }
            else
            {
                _delayedHp = _displayHp;
            }

            float delayedPct = Mathf.Clamp01(_delayedHp);
            float fillPct = Mathf.Clamp01(_displayHp);

            _delayed.style.width = Length.Percent(delayedPct * 100f);
            _fill.style.width = Length.Percent(fillPct * 100f);
            
            // With fill 0.7 and delayed 0.988, the trailing bar starts at 70% with a width of
            // 28.8%. After a heal lifts the fill above the delayed bar, Max clamps the width to 0.
            float trailingWidth = Mathf.Max(0f, delayedPct - fillPct);
            _trailing.style.width = Length.Percent(trailingWidth * 100f);
            _trailing.style.left = Length.Percent(fillPct * 100f);
        }
    }
}
