/*
 * Spawns one projectile per call at the given world position and rotation. It hands the prefab and
 * pose to GenericRuntimeFactory.Create, then passes a BaseProjectileArguments bundle of speed,
 * range, damage and impact prefab to GenericRuntimeFactory.Set for the new object.
 */
using Factory;
using UnityEngine;
using Weapons;

public class EnemyGunStandard : MonoBehaviour
{
    [SerializeField] private float projectileSpeed = 10f;

    [SerializeField] private float distanceToLive = 100f;

    [SerializeField] private float shotDelay = 1f;

    [SerializeField] private GameObject projectile;
    public Vector2 Position { get; set; }
    public Quaternion Rotation { get; set; }

    [SerializeField] float damage = 15f;
    [SerializeField] GameObject impactPrefab;

    void Start()
    {
    }

    public void Shoot(Vector3 position, Quaternion rotation)
    {
        BaseProjectileArguments args = new BaseProjectileArguments()
        {
            Speed = projectileSpeed,
            DistanceToLive = distanceToLive,
            Damage = damage,
            ImpactPrefab = impactPrefab
        };

        GameObject go = GenericRuntimeFactory.Create(projectile, position, rotation);
        GenericRuntimeFactory.Set(go, args);
    }

    /// <summary>
    /// Damage and speed come from the caller instead of the serialized fields; range and impact
    /// prefab still come from the inspector.
    /// </summary>
    public void Shoot(Vector3 position, Quaternion rotation, float damage, float speed)
    {
        BaseProjectileArguments args = new BaseProjectileArguments()
        {
            Speed = speed,
            DistanceToLive = distanceToLive,
            Damage = damage,
            ImpactPrefab = impactPrefab
        };

        GameObject go = GenericRuntimeFactory.Create(projectile, position, rotation);
        GenericRuntimeFactory.Set(go, args);
    }

    void Update()
    {

    }
}
