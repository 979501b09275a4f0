/*
 * Fires a projectile from this transform every shotDelay seconds through GenericRuntimeFactory,
 * passing speed, range and damage but no impact prefab.
 */
using UnityEngine;
using Factory;

namespace Weapons
{
    public class DebugAutoGunController : MonoBehaviour
    {
        [SerializeField] private GameObject projectile;
        [SerializeField] private float projectileSpeed = 10;
        [SerializeField] private float distanceToLive = 100;
        [SerializeField] private float shotDelay = 1f;
        [SerializeField] private float damage = 15f;
        private float _currentDelay = 0;

        public void Update()
        {
            // With no prefab set, the timer does not advance.
            if (!projectile)
            {
                return;
            }

            // The timer resets to 0 instead of subtracting, so leftover time is dropped. Example:
            // shotDelay 1 with 0.3 s frames fires at 1.2 s and then at 2.4 s.
            _currentDelay += Time.deltaTime;
            if (_currentDelay >= shotDelay)
            {
                BaseProjectileArguments args = new BaseProjectileArguments
                {
                    Speed = projectileSpeed,
                    DistanceToLive = distanceToLive,
                    Damage = damage
                };
                // The object returned by Create is handed straight to Set with the arguments.
                GenericRuntimeFactory.Set(
                    GenericRuntimeFactory.Create(projectile, transform.position, transform.rotation),
                    args);
                _currentDelay = 0;
            }
        }
    }
}
