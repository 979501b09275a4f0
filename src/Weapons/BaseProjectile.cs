/*
 * Moves a projectile forward in FixedUpdate by speed × fixedDeltaTime, sphere-casting along each
 * step first. On a hit it damages the Health on the hit collider's root, spawns the impact prefab
 * and a decal, raises the static event for player projectiles, and destroys itself. Otherwise it
 * advances and adds up distance until that exceeds DistanceToLive. Speed, range, damage and impact
 * come only from Set, which the factory calls after creation.
 */
using System;
using Factory;
using UnityEngine;
using VFX;

namespace Weapons
{
    public class BaseProjectile : MonoBehaviour, IFactoryInstantiable<BaseProjectileArguments>
    {
        private float _speed;
        private float _travelledDistance;
        private float _distanceToLive = 100f;
        private float _damage;
        private GameObject _impactPrefab;

        [SerializeField] private LayerMask hitLayers;
        [SerializeField] private bool isPlayerProjectile;

        /// <summary>
        /// Static and argument-free: raised for a hit by any player projectile.
        /// </summary>
        public static event Action OnPlayerProjectileHit;

        public void Set(BaseProjectileArguments arguments)
        {
            _speed = arguments.Speed;
            _distanceToLive = arguments.DistanceToLive;
            _damage = arguments.Damage;
            _impactPrefab = arguments.ImpactPrefab;
        }

        public void FixedUpdate()
        {
            // Checked before moving, so removal happens on the step after the limit is passed.
            // Example: speed 10 and 0.02 s steps cover 0.2 per step, reach 100.2 after 501 steps,
            // and are destroyed on step 502.
            if (_travelledDistance > _distanceToLive)
            {
                Destroy(gameObject);
                return;
            }

            float stepDistance = _speed * Time.fixedDeltaTime;

            // Checks for hit on the next movement.
            // The projectile shouldn't be very close when created. So the start's offset used to detect an immediate hit
            // Uses round hits to undo flank hits.
            Vector3 forward = transform.forward;
            // The object's X scale sets the cast radius, so scaling the projectile thickens its
            // hit test.
            float radius = transform.localScale.x;
            // Starting one radius behind lets a collider right at the muzzle still be hit.
            // Example: radius 0.2 and step 0.2 start 0.2 back and sweep 0.4.
            if (Physics.SphereCast(transform.position - forward * radius, radius,
                    forward,
                    out RaycastHit  hit, stepDistance + radius, hitLayers))
            {
                // Searching the root means a child collider still reaches the Health on the top
                // object.
                if (hit.collider.transform.root.TryGetComponent(out Health health))
                {
                    health.TakeDamage(_damage, transform.position);
                }

                if (_impactPrefab != null)
                {
                    // A zero normal falls back to identity for the rotation.
                    Quaternion rot = hit.normal != Vector3.zero
                        ? Quaternion.LookRotation(hit.normal)
                        : Quaternion.identity;
                    GameObject impactObj = Instantiate(_impactPrefab, hit.point, rot);
                    Destroy(impactObj, 0.5f);
                }

                HitEffects.SpawnImpactDecal(hit.point, hit.normal);

                if (isPlayerProjectile)
                {
                    OnPlayerProjectileHit?.Invoke();
                }
                Destroy(gameObject);
            }
            else
            {
                // Position moves only when nothing was hit.
                transform.position += forward * stepDistance;
                _travelledDistance += stepDistance;
            }
        }
    }
}
