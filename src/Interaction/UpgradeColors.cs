/*
 * Maps each upgrade type to a fixed display color, with separate lookups for flat and percentage
 * upgrades.
 */
using Player;
using UnityEngine;

namespace Interaction
{
    public static class UpgradeColors
    {
        /// <summary>
        /// Components are RGB from 0 to 1 with full alpha; unlisted types get white.
        /// </summary>
        public static Color Get(FlatUpgradeType type) => type switch
        {
            FlatUpgradeType.MaxHealth    => new Color(1f,    0.72f, 0.2f ),
            FlatUpgradeType.MaxArmor     => new Color(0.62f, 0.42f, 1f   ),
            FlatUpgradeType.ScannerRange => new Color(0.25f, 0.8f,  1f   ),
            _                            => Color.white
        };

        /// <summary>
        /// Unlisted percentage types also fall back to white.
        /// </summary>
        public static Color Get(PercentageUpgradeType type) => type switch
        {
            PercentageUpgradeType.ScannerSpeed => new Color(0.2f, 0.95f, 0.75f),
            PercentageUpgradeType.PowerUp      => new Color(1f,   0.3f,  0.85f),
            _                                  => Color.white
        };
    }
}
