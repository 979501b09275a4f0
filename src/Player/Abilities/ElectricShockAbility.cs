/*
 * Area-damage ability. On use it shows a sphere visual sized to radius and, for zoneDuration,
 * damages every Health found within radius on affectedLayers once per damageInterval of real time.
 * The cooldown covers the zone's lifetime plus the cooldown value. Deactivate stops the routine
 * and hides the visual.
 */
using System.Collections;
using UnityEngine;

namespace Player.Abilities
{
    public class ElectricShockAbility : AbilityController
    {
        [SerializeField]
        GameObject zoneVisual;

        [SerializeField]
        float radius = 1.0f;

        [SerializeField]
        float damage = 10.0f;

        [SerializeField]
        float damageInterval = 1.0f;

        [SerializeField]
        float zoneDuration = 2.0f;

        [SerializeField]
        float cooldown = 3.0f;

        [SerializeField]
        LayerMask affectedLayers;

        /// <summary>
        /// Reused on every tick so overlap queries don't allocate. OverlapSphereNonAlloc fills at
        /// most 16 colliders per query, and any beyond that are not reported for that tick.
        /// </summary>
        readonly Collider[] _overlapBuffer = new Collider[cachedOverlapBufferSize];

        const int cachedOverlapBufferSize = 16;
        
        protected override void Start()
        {
            // The visual is scaled to the diameter, e.g. radius 1.5 gives scale 3 on each axis.
            zoneVisual.transform.localScale = Vector3.one * (radius * 2.0f);
            zoneVisual.SetActive(false);
            base.Start();
        }

        public override void UseAbility()
        {
            if (CooldownRemaining > 0f)
            {
                return;
            }

            // The cooldown starts at use and includes the zone itself, e.g. zoneDuration 2 and
            // cooldown 3 allow the next use 5 seconds later.
            StartCooldown(zoneDuration + cooldown);
            StopAllCoroutines();
            StartCoroutine(ShockRoutine());
        }

        public override void Activate()
        {
            zoneVisual.SetActive(false);
            base.Activate();
        }

        public override void Deactivate()
        {
            StopAllCoroutines();
            zoneVisual.SetActive(false);
            base.Deactivate();
        }

        IEnumerator ShockRoutine()
        {
            zoneVisual.SetActive(true);

            float elapsed = 0f;
            WaitForSecondsRealtime wait = new WaitForSecondsRealtime(damageInterval);

            // Damage is dealt at the start of each interval. With zoneDuration 2 and
            // damageInterval 1, hits land at 0 s and 1 s, and the loop ends when elapsed reaches
            // 2, giving two hits.
            while (elapsed < zoneDuration)
            {
                DamageInRadius();
                yield return wait;
                elapsed += damageInterval;
            }

            zoneVisual.SetActive(false);
        }

        void DamageInRadius()
        {
            int count = Physics.OverlapSphereNonAlloc(transform.position, radius, _overlapBuffer, affectedLayers);

            for (var i = 0; i < count; i++)
            {
                // Colliders without a Health on the same object are skipped. A Health whose object
                // has several colliders in range takes damage once per collider.
                if (_overlapBuffer[i].TryGetComponent(out Health health))
                {
                    health.TakeDamage(damage);
                }
            }
        }
    }
}
