/*
 * Weapon that fires two parallel projectiles per attack. They are placed spread units to the left
 * and right of the weapon origin and share its rotation, so they travel side by side. Both get the
 * same damage, speed, travel distance and impact prefab. The fire delay, sound and muzzle flash
 * come from PlayerWeapon.Attack.
 */
using Factory;
using UnityEngine;
using Weapons;

namespace Player.Weapons
{
    public class DoubleWeapon : PlayerWeapon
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

        [SerializeField]
        float spread = 0.5f;

        public override float Range => projectileDistanceToLive;

        protected override void InnerAttack()
        {
            // One arguments object is built and passed to both projectiles.
            var args = new BaseProjectileArguments
            {
                Damage = projectileDamage,
                DistanceToLive = projectileDistanceToLive,
                Speed = projectileSpeed,
                ImpactPrefab = impactPrefab
            };

            Vector3 scale = new Vector3(projectileScale, projectileScale, projectileScale);
            // The offset runs along the origin's local right axis, e.g. spread 0.5 puts the two
            // shots 1 unit apart.
            Vector3 offset = weaponOrigin.right * spread;

            GameObject go = GenericRuntimeFactory.Create(projectilePrefab, weaponOrigin.position - offset,
                weaponOrigin.rotation, scale);

            GenericRuntimeFactory.Set<BaseProjectileArguments>(go, args);

            go = GenericRuntimeFactory.Create(projectilePrefab, weaponOrigin.position + offset,
                weaponOrigin.rotation, scale);

            GenericRuntimeFactory.Set<BaseProjectileArguments>(go, args);
        }
    }
}
