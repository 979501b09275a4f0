/*
 * Builds the in-game heads-up display in code: a root that ignores pointer picking and holds an
 * enemy-bar layer, the scan, wave, power-up, status and equipment panels, and then the
 * damage-direction, room-cleared and interaction-prompt overlays. The constructor adds the
 * children in that order, which sets their draw order. It then optionally regroups three panels
 * into one column and looks up the named elements that the properties expose. After that, each
 * geometry change recomputes edge insets from the screen height, except in the vertical layout,
 * where no inset is set.
 */
using UnityEngine;
using UnityEngine.UIElements;
using UI.Components;

namespace UI.Screens
{
    public class HUDScreen : UIScreen
    {
        /// <summary>
        /// Each of these is filled by a name lookup at the end of the constructor; a lookup that
        /// matches nothing leaves the property null.
        /// </summary>
        public Bar HealthBar { get; }
        public Bar ArmorBar { get; }
        public Bar StaminaBar { get; }
        public Bar ScanBar { get; }
        public Bar AbilityCooldownBar { get; }
        public VisualElement KeysContainer { get; }
        public Label KeysCount { get; }
        public VisualElement ScanContainer { get; }
        public VisualElement PowerupContainer { get; }
        public Label PowerupLabel { get; }
        public Label PowerupTimer { get; }
        public EquipSwitch EquipSwitch { get; }
        /// <summary>
        /// These five are assigned directly by the Build methods as the elements are created, not
        /// by lookup.
        /// </summary>
        public InteractionPrompt InteractionPrompt { get; private set; }
        public VisualElement EnemyBarsLayer { get; private set; }
        public DamageDirectionIndicator DamageDirectionIndicator { get; private set; }
        public WaveCounter WaveCounter { get; private set; }
        public RoomClearedBanner RoomClearedBanner { get; private set; }

        // Section refs for orientation swap
        private VisualElement _statusSection, _equipmentSection, _powerupSection, _scanSection, _waveSection;

        /// <summary>
        /// Screen heights between these two bounds map linearly onto an inset between MinInsetPct
        /// and MaxInsetPct percent; outside them the inset is clamped to the nearer end.
        /// </summary>
        private const float InsetMinScreenHeight = 768f;
        private const float InsetMaxScreenHeight = 1440f;
        private const float MinInsetPct = 1.5f;
        private const float MaxInsetPct = 6f;
        /// <summary>
        /// Added on top of the edge inset for the interaction prompt's bottom offset, which sets it
        /// further from the bottom edge than the panels.
        /// </summary>
        private const float PromptClearancePct = 15f;

        public HUDScreen(bool vertical = false) : base("hud")
        {
            // The root does not capture pointer events itself, but its children keep their own
            // picking mode.
            pickingMode = PickingMode.Ignore;

            // Build order is draw order: the enemy-bar layer is drawn beneath every panel, and the
            // overlays are drawn above them. ApplyVerticalLayout looks up the index of
            // DamageDirectionIndicator, so it must run after BuildOverlays.
            BuildEnemyBarsLayer();
            BuildScanSection();
            BuildWaveSection();
            BuildPowerupSection();
            BuildStatusSection();
            BuildEquipmentSection();
            BuildOverlays();

            if (vertical)
            {
                ApplyVerticalLayout();
            }

            // Query named references across tree (re-queries needed after orientation swap moves elements into column)
            HealthBar = this.Q<Bar>("health-bar");
            ArmorBar = this.Q<Bar>("armor-bar");
            StaminaBar = this.Q<Bar>("stamina-bar");
            ScanBar = this.Q<Bar>("scan-bar");
            AbilityCooldownBar = this.Q<Bar>("ability-cooldown-bar");
            KeysContainer = this.Q<VisualElement>("keys-container");
            KeysCount = this.Q<Label>("keys-count");
            ScanContainer = this.Q<VisualElement>("scan-section");
            PowerupContainer = this.Q<VisualElement>("powerup-section");
            PowerupLabel = this.Q<Label>("powerup-label");
            PowerupTimer = this.Q<Label>("powerup-timer");
            EquipSwitch = this.Q<EquipSwitch>("equip-switch");

            // Section refs for responsive layout (after vertical layout so they're reparented correctly)
            _statusSection = this.Q(className: "status-section");
            _equipmentSection = this.Q(className: "equipment-section");
            _powerupSection = this.Q(className: "powerup-section");
            _scanSection = this.Q(className: "scan-section");
            _waveSection = this.Q(className: "top-left-section");

            // The handler runs after the first layout and whenever this element's geometry
            // changes, so the insets follow window resizes.
            RegisterCallback<GeometryChangedEvent>(
                _ => ApplyResponsiveInsets(),
                TrickleDown.NoTrickleDown);

        }

        private void ApplyVerticalLayout()
        {
            // This class is also the flag that ApplyResponsiveInsets checks before skipping all of
            // its work.
            AddToClassList("hud--vertical");
            var col = new VisualElement { name = "hud-column" };
            col.AddToClassList("hud-column");
            col.pickingMode = PickingMode.Ignore;
            // Each Add moves a panel out of the root and into the column, in the order status,
            // power-up, equipment.
            col.Add(this.Q(className: "status-section"));
            col.Add(this.Q(className: "powerup-section"));
            col.Add(this.Q(className: "equipment-section"));
            // Inserted beneath the overlays, so they still draw above the panels.
            Insert(IndexOf(DamageDirectionIndicator), col);
        }

        private void ApplyResponsiveInsets()
        {
            if (ClassListContains("hud--vertical")) return;
            // Example: at a screen height of 1080, t = (1080 - 768) / 672 ≈ 0.464, so p ≈ 1.5 +
            // 4.5 × 0.464 ≈ 3.59 percent.
            float t = Mathf.Clamp01((Screen.height - InsetMinScreenHeight) / (InsetMaxScreenHeight - InsetMinScreenHeight));
            float p = Mathf.Lerp(MinInsetPct, MaxInsetPct, t);
            var inset = new StyleLength(Length.Percent(p));
            // Each panel is inset only on the edges it is anchored to, and sides that are not
            // passed keep their current style.
            SetInset(_statusSection, bottom: inset, left: inset);
            SetInset(_equipmentSection, right: inset, bottom: inset);
            SetInset(_powerupSection, bottom: inset);
            SetInset(_scanSection, top: inset);
            SetInset(_waveSection, top: inset, left: inset);
            // With the 1080 example the prompt's bottom becomes about 18.59 percent.
            SetInset(InteractionPrompt, bottom: new StyleLength(Length.Percent(p + PromptClearancePct)));
        }

        private static void SetInset(VisualElement element, StyleLength? top = null, StyleLength? bottom = null, StyleLength? left = null, StyleLength? right = null)
        {
            // A null element is skipped, so a section that was not found leaves the pass
            // incomplete without throwing.
            if (element == null) return;
            if (top.HasValue) element.style.top = top.Value;
            if (bottom.HasValue) element.style.bottom = bottom.Value;
            if (left.HasValue) element.style.left = left.Value;
            if (right.HasValue) element.style.right = right.Value;
        }

        private void BuildEnemyBarsLayer()
        {
            // An empty container that is added first, so anything placed in it draws behind all
            // HUD panels.
            EnemyBarsLayer = new VisualElement { name = "enemy-bars-layer" };
            EnemyBarsLayer.AddToClassList("enemy-bars-layer");
            EnemyBarsLayer.pickingMode = PickingMode.Ignore;
            Add(EnemyBarsLayer);
        }

        private void BuildOverlays()
        {
            DamageDirectionIndicator = new DamageDirectionIndicator();
            Add(DamageDirectionIndicator);
            RoomClearedBanner = new RoomClearedBanner();
            Add(RoomClearedBanner);
            InteractionPrompt = new InteractionPrompt();
            Add(InteractionPrompt);
        }

        private void BuildWaveSection()
        {
            var section = new VisualElement();
            // This section has no element name; the constructor finds it by its top-left-section
            // class.
            section.AddToClassList("top-left-section");
            section.pickingMode = PickingMode.Ignore;
            WaveCounter = new WaveCounter();
            section.Add(WaveCounter);
            Add(section);
        }

        private void BuildScanSection()
        {
            // Both the name and the class are set, so ScanContainer and _scanSection refer to this
            // same element.
            var section = new VisualElement { name = "scan-section" };
            section.AddToClassList("scan-section");
            section.AddToClassList("hud-panel");
            // The scan and power-up sections and the cooldown bar start with the hidden class.
            section.AddToClassList("hidden");

            var scanLabel = new Label("SCANNING");
            scanLabel.AddToClassList("hud-label");
            scanLabel.AddToClassList("hud-label--center");
            section.Add(scanLabel);

            var scanBar = new Bar { name = "scan-bar", Label = "" };
            scanBar.AddToClassList("scan-bar");
            section.Add(scanBar);

            Add(section);
        }

        private void BuildPowerupSection()
        {
            var section = new VisualElement { name = "powerup-section" };
            section.AddToClassList("powerup-section");
            section.AddToClassList("hud-panel");
            section.AddToClassList("hidden");

            var powerupLabel = new Label("POWER-UP") { name = "powerup-label" };
            powerupLabel.AddToClassList("hud-label");
            powerupLabel.AddToClassList("hud-label--center");
            section.Add(powerupLabel);

            // The timer starts with empty text, next to the fixed POWER-UP heading.
            var powerupTimer = new Label("") { name = "powerup-timer" };
            powerupTimer.AddToClassList("powerup-timer");
            section.Add(powerupTimer);

            Add(section);
        }

        private void BuildStatusSection()
        {
            var statusSection = new VisualElement();
            statusSection.AddToClassList("status-section");
            statusSection.AddToClassList("hud-panel");

            // Health
            var healthBar = new Bar { name = "health-bar", Icon = "plain-heart", Variant = "health" };
            statusSection.Add(healthBar);

            // Armor
            var armorBar = new Bar { name = "armor-bar", Icon = "armor", Variant = "armor" };
            statusSection.Add(armorBar);

            // Stamina
            var staminaBar = new Bar { name = "stamina-bar", Icon = "bolt", Variant = "stamina" };
            // The stamina bar starts marked stamina--hidden, while health and armor have no such
            // class.
            staminaBar.AddToClassList("stamina--hidden");
            statusSection.Add(staminaBar);

            // Inventory
            var inventorySection = new VisualElement();
            inventorySection.AddToClassList("inventory-section");

            var inventoryHeader = new VisualElement();
            inventoryHeader.AddToClassList("inventory-header");
            var keysLabel = new Label("KEYCARDS");
            keysLabel.AddToClassList("inventory-header__label");
            inventoryHeader.Add(keysLabel);
            var separator = new VisualElement();
            separator.AddToClassList("inventory-header__divider");
            inventoryHeader.Add(separator);
            // The key count starts at "0", and the container starts with the keys-container--empty
            // modifier.
            var keysCount = new Label("0") { name = "keys-count" };
            keysCount.AddToClassList("inventory-header__count");
            inventoryHeader.Add(keysCount);
            inventorySection.Add(inventoryHeader);

            var keysContainer = new VisualElement { name = "keys-container" };
            keysContainer.AddToClassList("keys-container");
            keysContainer.AddToClassList("keys-container--empty");
            inventorySection.Add(keysContainer);

            statusSection.Add(inventorySection);
            Add(statusSection);
        }

        private void BuildEquipmentSection()
        {
            var equipmentSection = new VisualElement();
            equipmentSection.AddToClassList("equipment-section");
            equipmentSection.AddToClassList("hud-panel");

            var equipmentLabel = new Label("EQUIPMENT");
            equipmentLabel.AddToClassList("hud-label");
            equipmentSection.Add(equipmentLabel);

            // The equip-switch name is what lets the constructor's lookup fill the EquipSwitch
            // property.
            var abilityLabel = new EquipSwitch { name = "equip-switch" };
            equipmentSection.Add(abilityLabel);

            // The cooldown bar is named so the constructor can find it, and it starts hidden.
            var abilityCooldownBar = new Bar { name = "ability-cooldown-bar", Label = "SP", Variant = "cooldown" };
            abilityCooldownBar.AddToClassList("hidden");
            equipmentSection.Add(abilityCooldownBar);

            Add(equipmentSection);
        }
    }
}
