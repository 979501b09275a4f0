/*
 * Data carrier for BaseProjectile.Set. A null ImpactPrefab skips the impact effect.
 */
using UnityEngine;

namespace Weapons
{
    public class BaseProjectileArguments
    {
        public float Speed;
        public float DistanceToLive;
        public float Damage;
        public GameObject ImpactPrefab;
    }
}
