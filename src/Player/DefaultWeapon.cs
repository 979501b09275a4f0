/*
 * The player's default weapon. Each attack spawns one projectile at the weapon origin through the
 * runtime factory and gives it damage, speed, travel distance and impact prefab. Damage is raised
 * by a bonus fraction that callers add to cumulatively and can reset to zero.
 */
using Factory;
using Player.Weapons;
using UnityEngine;
using Weapons;

namespace Player
{
    public class DefaultWeapon : PlayerWeapon
    {
        [SerializeField]
        GameObject projectilePrefab;

        [SerializeField]
        GameObject impactPrefab;

        [SerializeField]
        float projectileScale = 1.0f;

        [SerializeField]
        float projectileSpeed = 10.0f;

        [SerializeField]
        float projectileDistanceToLive = 10.0f;

        [SerializeField]
        float projectileDamage = 1.0f;

        /// <summary>
        /// The reported range equals how far the projectile travels.
        /// </summary>
        public override float Range => projectileDistanceToLive;

        float _bonusDamagePercentage;

        /// <summary>
        /// Bonuses add up: two calls with 0.25 give 0.5.
        /// </summary>
        public void AddBonusDamagePercentage(float amount) => _bonusDamagePercentage += amount;
        public void RemoveBonusDamage() => _bonusDamagePercentage = 0f;

        protected override void InnerAttack()
        {

            // The bonus is a fraction of base damage, e.g. damage 2 with bonus 0.5 gives 3.
            var args = new BaseProjectileArguments
            {
                Damage = projectileDamage + projectileDamage * _bonusDamagePercentage,
                DistanceToLive = projectileDistanceToLive,
                Speed = projectileSpeed,
                ImpactPrefab = impactPrefab
            };
            
            // The projectile is scaled uniformly and takes the origin's position and rotation.
            GameObject go = GenericRuntimeFactory.Create(projectilePrefab, weaponOrigin.position,
                weaponOrigin.rotation, new Vector3(projectileScale, projectileScale, projectileScale));

            GenericRuntimeFactory.Set<BaseProjectileArguments>(go, args);
        }
    }
}
