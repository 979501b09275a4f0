using System.Collections;
using UnityEngine;

namespace Player.Abilities
{
    public class BulletTimeAbility : AbilityController
    {
        [SerializeField]
        float slowdownFactor = 0.5f;

        [SerializeField]
        float duration = 2.0f;

        [SerializeField]
        float cooldown = 3.0f;

        Coroutine _slowdownCoroutine;

        /// <summary>
        /// The same input toggles slow motion: it starts when off, and ends early and starts the
        /// cooldown when on.
        /// </summary>
        public override void UseAbility()
        {
            if (!TimeManager.IsSlowMotionActive())
            {
                if (CooldownRemaining > 0f)
                {
                    return;
                }

                TimeManager.ApplySlowMotion(slowdownFactor);
                _slowdownCoroutine = StartCoroutine(SlowdownTimer());
            }
            else
            {
                StopSlowdown();
            }
        }

        /// <summary>
        /// Ends its own slow motion (not a menu's stopped time) on expiry so time scale isn't left
        /// slowed once the power-up is lost.
        /// </summary>
        public override void Deactivate()
        {
            if (_slowdownCoroutine is not null)
            {
                StopSlowdown();
            }

            base.Deactivate();
        }

        /// <summary>
        /// Ending early still starts the full cooldown.
        /// </summary>
        void StopSlowdown()
        {
            if (_slowdownCoroutine is not null)
            {
                StopCoroutine(_slowdownCoroutine);
                _slowdownCoroutine = null;
            }

            StartCooldown(cooldown);
            TimeManager.ResetSlowMotion();
        }

        IEnumerator SlowdownTimer()
        {
            // Real time is used so the slow motion itself doesn't stretch its own duration.
            yield return new WaitForSecondsRealtime(duration);
            // The pause screen's stopped time is left alone until it resumes.
            yield return new WaitWhile(() => Time.timeScale == 0f);

            _slowdownCoroutine = null;
            StartCooldown(cooldown);
            TimeManager.ResetSlowMotion();
        }
    }
}
