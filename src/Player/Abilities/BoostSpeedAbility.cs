/*
 * Speed-boost ability that sets boostAmount as the player's external velocity while active and
 * sets it back to zero when deactivated.
 */
using UnityEngine;

namespace Player.Abilities
{
    public class BoostSpeedAbility : AbilityController
    {
        [SerializeField]
        PlayerController playerController;

        [SerializeField]
        float boostAmount;

        public override void Deactivate()
        {
            // The velocity is cleared before the base call hides the object.
            playerController.SetExternalVelocity(0f);
            base.Deactivate();
        }
        
        public override void Activate()
        {
            base.Activate();
            playerController.SetExternalVelocity(boostAmount);
        }
    }
}
