/*
 * Base class for player abilities. It stores a cooldown as an absolute expiry time, measured
 * against Time.time, and reports it both as seconds left and as a fraction of the last duration.
 * It also shows or hides the ability's GameObject on Activate and Deactivate. Subclasses override
 * UseAbility, which does nothing here, and call StartCooldown when they fire.
 */
using UnityEngine;

namespace Player.Abilities
{
    public class AbilityController : MonoBehaviour
    {
        protected float _cooldownDuration;
        /// <summary>
        /// -1 puts expiry in the past, so CooldownRemaining reads 0 before the first use.
        /// </summary>
        protected float _cooldownExpireTime = -1f;

        /// <summary>Seconds until the ability can be used again; 0 when ready.</summary>
        public float CooldownRemaining => Mathf.Max(0f, _cooldownExpireTime - Time.time);

        /// <summary>The part of the cooldown still to run: 1 = just used, 0 = ready.</summary>
        public float CooldownFraction => _cooldownDuration > 0f
            ? Mathf.Clamp01(CooldownRemaining / _cooldownDuration)
            : 0f;

        /// <summary>
        /// The duration is kept so CooldownFraction can divide by it, e.g. 1.5 s left of 3 s gives
        /// 0.5.
        /// </summary>
        protected void StartCooldown(float totalDuration)
        {
            _cooldownExpireTime = Time.time + totalDuration;
            _cooldownDuration = totalDuration;
        }

        /// <summary>
        /// Every ability starts hidden until something calls Activate.
        /// </summary>
        protected virtual void Start()
        {
            Deactivate();
        }

        public virtual void Activate()
        {
            gameObject.SetActive(true);
        }

        public virtual void Deactivate()
        {
            gameObject.SetActive(false);
        }

        public virtual void UseAbility()
        {
        }
    }
}
