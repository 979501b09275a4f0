/*
 * Lists the flat upgrade targets MaxHealth, MaxArmor and ScannerRange, kept separate from the
 * percentage kinds.
 */
namespace Player
{
    public enum FlatUpgradeType { MaxHealth, MaxArmor, ScannerRange }
}
