/*
 * Dash ability. When used off cooldown, it starts the cooldown and runs a coroutine that does
 * three things for dashDuration real-time seconds: makes the player invincible, applies
 * boostAmount as external velocity, and turns on the screen dash effect. It then undoes all three.
 * Deactivate stops the coroutine and undoes the same three effects, so an interrupted dash leaves
 * none of them behind.
 */
using System.Collections;
using UI;
using UnityEngine;

namespace Player.Abilities
{
    public class DashWithInvincibilityAbility : AbilityController
    {
        [SerializeField]
        PlayerController playerController;

        [SerializeField]
        Health playerHealth;

        [SerializeField]
        float boostAmount = 0.0f;

        [SerializeField]
        float dashDuration = 0.1f;

        [SerializeField]
        float dashCooldown = 1.0f;

        public override void Deactivate()
        {
            StopAllCoroutines();
            playerHealth.RemoveInvincibility();
            playerController.SetExternalVelocity(0.0f);
            ScreenEffectsController.Instance?.SetDashActive(false);
            base.Deactivate();
        }

        public override void UseAbility()
        {
            if (CooldownRemaining > 0f)
            {
                return;
            }

            StartCooldown(dashCooldown);
            // Keeps at most one DashRoutine running, even if dashCooldown is shorter than
            // dashDuration.
            StopAllCoroutines();
            StartCoroutine(DashRoutine());
        }

        IEnumerator DashRoutine()
        {
            playerHealth.SetInvincible();
            playerController.SetExternalVelocity(boostAmount);
            ScreenEffectsController.Instance?.SetDashActive(true);
            
            // A real-time wait, so slow motion does not stretch the dash.
            yield return new WaitForSecondsRealtime(dashDuration);
            
            playerHealth.RemoveInvincibility();
            playerController.SetExternalVelocity(0.0f);
            ScreenEffectsController.Instance?.SetDashActive(false);
        }
    }
}
