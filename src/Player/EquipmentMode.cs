/*
 * Lists the two equipment modes, with DefaultWeapon as the zero default.
 */
namespace Player
{
    public enum EquipmentMode { DefaultWeapon, SpecialWeapon}
}
