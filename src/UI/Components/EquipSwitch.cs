using Player;
using UnityEngine.UIElements;

namespace UI.Components
{
    // Что: the bottom-left equipment caption — it shows the name of the item that is
    // currently held (default weapon "Pistol", or the special ability's name while
    // the special weapon is equipped).
    // Почему: игрок должен видеть, какой предмет активен.
    public class EquipSwitch : VisualElement
    {
        private const string DefaultWeaponName = "Pistol";

        private readonly Label _label;
        private string _abilityName;
        private EquipmentMode _mode;

        public EquipSwitch()
        {
            AddToClassList("equip-switch");
            pickingMode = PickingMode.Ignore;

            _label = new Label(DefaultWeaponName);
            _label.AddToClassList("equip-switch__name");
            Add(_label);
        }

        // Signals whether the special weapon is active; the name comes from the
        // slotted ability (SetAbility).
        public void SetMode(EquipmentMode mode)
        {
            _mode = mode;
            Refresh();
        }

        // Supplies the special ability's display name.
        public void SetAbility(string displayName)
        {
            _abilityName = displayName;
            Refresh();
        }

        // Clears the ability name (e.g. on phase/restart cleanup).
        public void ClearAbility()
        {
            _abilityName = null;
            Refresh();
        }

        private void Refresh()
        {
            // The ability name shows only in SpecialWeapon mode and when it is non-empty;
            // otherwise "Pistol" is shown.
            _label.text = _mode == EquipmentMode.SpecialWeapon && !string.IsNullOrEmpty(_abilityName)
                ? _abilityName
                : DefaultWeaponName;
        }
    }
}
