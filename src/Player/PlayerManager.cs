/*
 * Gives static access to the player's scanner, power-up controller, key inventory, transform and
 * health through the singleton instance. Its upgrade methods either add to or overwrite bonus
 * fields, or change max health and armor. Every member goes through Instance.
 */
using Abstractions;
using Doors;
using UnityEngine;

namespace Player
{
    public class PlayerManager : Singleton<PlayerManager>
    {
        [SerializeField] private Scanner scanner;
        [SerializeField] private PlayerPowerUpsController playerPowerUpsController;
        [SerializeField] private KeyInventory keyInventory;
        [SerializeField] private Transform playerTransform;
        [SerializeField] private Health playerHealth;

        public static KeyInventory KeyInventory => Instance.keyInventory;
        public static Transform PlayerTransform => Instance.playerTransform;

        /// <summary>
        /// The Add methods accumulate and the Set methods overwrite. Adding 0.1 twice gives 0.2,
        /// and setting 0 afterwards clears it.
        /// </summary>
        public static void AddScannerStrengthBonus(float bonus)
            => Instance.scanner.scanStrengthBonus += bonus;

        public static void SetScannerStrengthBonus(float value)
            => Instance.scanner.scanStrengthBonus = value;

        public static void AddScannerDistanceBonus(float bonus)
            => Instance.scanner.scanRangePercentageBonus += bonus;

        public static void SetScannerDistanceBonus(float value)
            => Instance.scanner.scanRangePercentageBonus = value;

        public static void AddPowerUpBonus(float bonus)
            => Instance.playerPowerUpsController.powerUpDurationPercentageBonus += bonus;

        public static void SetPowerUpBonus(float value)
            => Instance.playerPowerUpsController.powerUpDurationPercentageBonus = value;

        /// <summary>
        /// Raising the maximum also refills to the new max. The Set variants only set the value.
        /// </summary>
        public static void AddMaxHealth(float amount)
        {
            Instance.playerHealth.RaiseMaxHealth(amount);
            Instance.playerHealth.FillHealthToMax();
        }

        public static void SetMaxHealth(float value)
            => Instance.playerHealth.SetMaxHealth(value);

        public static void AddMaxArmor(float amount)
        {
            Instance.playerHealth.RaiseMaxArmor(amount);
            Instance.playerHealth.FillArmorToMax();
        }

        public static void SetMaxArmor(float value)
            => Instance.playerHealth.SetMaxArmor(value);
    }
}
