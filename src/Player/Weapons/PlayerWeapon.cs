/*
 * Base class for player weapons. Attack enforces a minimum delay between shots using an absolute
 * unlock time. It then plays the sound, spawns a muzzle flash that lasts 0.4 seconds, and calls
 * the subclass's InnerAttack to fire.
 */
using UnityEngine;

namespace Player.Weapons
{
    public abstract class PlayerWeapon : MonoBehaviour
    {
        [SerializeField]
        float attackDelay = 0.5f;

        [SerializeField]
        protected Transform weaponOrigin;

        [SerializeField]
        protected GameObject muzzleFlashPrefab;

        [SerializeField]
        protected AudioPitchManager audioManager;

        /// <summary>
        /// -1 lets the first attack fire at once.
        /// </summary>
        float _attackUnlockTime = -1.0f;

        protected abstract void InnerAttack();
        public virtual float Range => 10;
        public Transform Origin => weaponOrigin;

        public void Attack()
        {
            // Attacks during the delay are dropped, not queued.
            if (Time.time < _attackUnlockTime)
            {
                return;
            }

            // The delay runs from this accepted attack, e.g. attackDelay 0.5 allows at most two
            // shots per second.
            _attackUnlockTime = Time.time + attackDelay;

            audioManager.PlaySound();

            if (muzzleFlashPrefab != null)
            {
                var flash = Object.Instantiate(muzzleFlashPrefab, weaponOrigin.position, weaponOrigin.rotation);
                Object.Destroy(flash, 0.4f);
            }

            InnerAttack();
        }

        /// <summary>
        /// Does nothing unless a subclass overrides it.
        /// </summary>
        public virtual void CancelAttack() {}
    }
}
