/*
 * Manages the player's single active power-up. ActivatePowerUp replaces any current power-up with
 * the configured one whose sourceEnemyName equals the given name, sets an expiry stretched by the
 * duration bonus, activates its ability and hooks UseAbility to the use-ability input. Update
 * reports the remaining time and the ability's cooldown fraction each frame. When time runs out it
 * unhooks the input and deactivates the ability. Every assignment to ActivePowerUp raises
 * OnPowerUpChanged for listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Player.Abilities;
using Player.PowerUps;
using UnityEngine;

namespace Player
{
    public class PlayerPowerUpsController : MonoBehaviour
    {
        [SerializeField]
        List<PowerUp> powerUps = new();

        public event Action<PowerUpChangeType, PowerUp> OnPowerUpChanged;
        public event Action<float> OnPowerUpTimeChanged;
        public event Action<float> OnAbilityCooldownChanged;

        /// <summary>
        /// A fraction added to every power-up's duration, e.g. 0.5 turns 10 seconds into 15.
        /// </summary>
        public float powerUpDurationPercentageBonus = 0.0f;
        /// <summary>
        /// The absolute Time.time at which the active power-up ends.
        /// </summary>
        float _powerUpExpireTime = -1.0f;

        PowerUp _activePowerUp;

        /// <summary>
        /// Every assignment raises OnPowerUpChanged, Activated for a non-null value and Deactivated for null.
        /// </summary>
        PowerUp ActivePowerUp
        {
            get => _activePowerUp;
            set
            {
                _activePowerUp = value;
                OnPowerUpChanged?.Invoke(value != null ? PowerUpChangeType.Activated : PowerUpChangeType.Deactivated, value);
            }
        }

        void Update()
        {
            if (ActivePowerUp == null)
            {
                return;
            }
            
            // This can be zero or negative on the frame the power-up expires, and listeners
            // receive that value.
            float remainingTime = _powerUpExpireTime - Time.time;
            OnPowerUpTimeChanged?.Invoke(remainingTime);
            var ability = ActivePowerUp.abilityController;
            // Power-ups without an ability report a cooldown fraction of 0.
            OnAbilityCooldownChanged?.Invoke(ability != null ? ability.CooldownFraction : 0f);
            
            if (remainingTime <= 0.0f)
            {
                DeactivateActivePowerUp();
            }
        }
        
        void DeactivateActivePowerUp()
        {
            if (ActivePowerUp is null)
            {
                return;
            }
            
            // Unsubscribe before deactivating so the input can't reach an ability whose object is
            // inactive. A power-up may come without an ability.
            if (ActivePowerUp.abilityController != null)
            {
                InputManager.Instance.OnUseAbilityActionPerformed -= ActivePowerUp.abilityController.UseAbility;
                ActivePowerUp.abilityController.Deactivate();
            }
            
            // The setter raises OnPowerUpChanged with Deactivated and null.
            ActivePowerUp = null;
        }
        
        public void ActivatePowerUp(string enemyName)
        {
            if (ActivePowerUp != null)
            {
                // The previous ability is unhooked and deactivated first, so only one ability
                // listens to input. Activating the same power-up again restarts its timer.
                DeactivateActivePowerUp();
            }

            // The first entry whose name matches wins, and the comparison is the default string
            // Equals.
            PowerUp powerUp = powerUps.FirstOrDefault(powerUp => powerUp.sourceEnemyName.Equals(enemyName));
            
            if (powerUp == null)
            {
                Debug.LogError($"Power up from enemy \"{enemyName}\" not found — no matching PowerUp configured.", this);
                
                return;
            }
            
            ActivePowerUp = powerUp;
            
            // Example: durationInSeconds 8 with bonus 0.25 expires 10 seconds from now.
            _powerUpExpireTime = Time.time + powerUp.durationInSeconds + powerUp.durationInSeconds * powerUpDurationPercentageBonus;
            // Without an ability the power-up still times out, but nothing is hooked to input.
            if (powerUp.abilityController == null) return;
            powerUp.abilityController.Activate();
            
            InputManager.Instance.OnUseAbilityActionPerformed += ActivePowerUp.abilityController.UseAbility;
        }

        void OnDestroy()
        {
            // The InputManager check skips unsubscribing when that manager is already gone during
            // teardown.
            if (ActivePowerUp is not null && ActivePowerUp.abilityController != null && InputManager.Instance)
            {
                InputManager.Instance.OnUseAbilityActionPerformed -= ActivePowerUp.abilityController.UseAbility;
            }
        }

    }
}
