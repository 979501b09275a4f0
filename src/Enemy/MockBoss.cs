/*
 * Enemy that by default heals to full instead of dying, so it can be hit endlessly; with the flag
 * off, it dies normally.
 */
using ProtocolX14.Combat;
using UnityEngine;

namespace Enemy
{
    public class MockBoss : Enemy
    {
        [SerializeField] private bool ResetHealthOnDeath = true;

        protected override void OnDeath()
        {
            if (ResetHealthOnDeath)
            {
                health.Heal(health.MaxHealth);
                return;
            }

            base.OnDeath();
        }
    }
}
