/*
 * Lists the percentage upgrade targets ScannerSpeed and PowerUp, kept separate from the flat
 * kinds.
 */
namespace Player
{
    public enum PercentageUpgradeType { ScannerSpeed, PowerUp }
}
