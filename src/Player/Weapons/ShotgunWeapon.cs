/*
 * Shotgun that fires pelletCount projectiles per attack from the weapon origin. The pellets are
 * fanned evenly in yaw across spreadAngle degrees and all get the same damage, speed, travel
 * distance and impact prefab.
 */
using Factory;
using UnityEngine;
using Weapons;

namespace Player.Weapons
{
    public class ShotgunWeapon : PlayerWeapon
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
        int pelletCount = 6;

        [SerializeField]
        float spreadAngle = 30f;

        public override float Range => projectileDistanceToLive;

        protected override void InnerAttack()
        {
            var args = new BaseProjectileArguments
            {
                Damage = projectileDamage,
                DistanceToLive = projectileDistanceToLive,
                Speed = projectileSpeed,
                ImpactPrefab = impactPrefab
            };

            Vector3 scale = new Vector3(projectileScale, projectileScale, projectileScale);

            // A pelletCount of zero or less fires nothing.
            for (int i = 0; i < pelletCount; i++)
            {
                // t runs from 0 to 1 across the pellets; a single pellet gets 0.5, which is
                // straight ahead.
                float t = pelletCount > 1 ? i / (float)(pelletCount - 1) : 0.5f;
                // Example: 6 pellets over 30 degrees fire at -15, -9, -3, 3, 9 and 15 degrees.
                float angle = Mathf.Lerp(-spreadAngle / 2f, spreadAngle / 2f, t);

                // Rotate the muzzle's yaw by the pellet angle.
                Quaternion pelletRotation = weaponOrigin.rotation * Quaternion.Euler(0, angle, 0);

                GameObject go = GenericRuntimeFactory.Create(projectilePrefab, weaponOrigin.position,
                    pelletRotation, scale);

                GenericRuntimeFactory.Set<BaseProjectileArguments>(go, args);
            }
        }
    }
}
