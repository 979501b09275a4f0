/*
 * Spins a pivot created at runtime about its vertical axis, and at each fixed interval fires one
 * projectile through the assigned gun from every spawn point parented under that pivot. Start
 * builds the pivot before laying the points out in a ring, so the ring turns with the pivot and
 * the shots sweep around the owner.
 */
using UnityEngine;
using Weapons;

public class BulletPatternSpawner : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private float _rotationSpeed = 100f;
    [SerializeField] private float _shootTimerWaitTime = 0.2f;
    [SerializeField] private int _spawnPointCount = 4;
    [SerializeField] private float _radius = 5f;

    [SerializeField] EnemyGunStandard _gun;
    Transform rotater;
    float timer = 0;

    [SerializeField] GameObject bulletPrefab;

    void Start()
    {
        GameObject pivot = new GameObject("RotaterPivot");
        pivot.transform.SetParent(transform);
        pivot.transform.localPosition = Vector3.zero;
        rotater = pivot.transform;

        SetSpawnPoints(_spawnPointCount);
    }

    void Update()
    {
        rotater.Rotate(0, _rotationSpeed * Time.deltaTime, 0);
        timer += Time.deltaTime;

        if (timer >= _shootTimerWaitTime)
        {
            Shoot();
            timer = 0;
        }
    }

    void Shoot()
    {
        // Enumerating a Transform visits its direct children, so each spawn point fires once per
        // volley from its current world pose.
        foreach (Transform t in rotater)
        {
            _gun.Shoot(t.position, t.rotation);
        }
    }

    public void SetSpawnPoints(int spawnPointCount)
    {
        // New points are added beside any already under the pivot. A count of 4 gives a step of
        // π/2, so the angles are 0, 90, 180 and 270 degrees; a count of 0 creates no points.
        float angleStep = 2 * Mathf.PI / spawnPointCount;
        Vector3 offset = new Vector3(_radius, 0, 0);

        for (int i = 0; i < spawnPointCount; i++)
        {
            float angleDegrees = angleStep * i * Mathf.Rad2Deg;

            GameObject spawnPoint = new GameObject("SpawnPoint_" + i);
            spawnPoint.transform.SetParent(rotater);

            // The offset is turned by -angle about Y, and the yaw is 90 minus the angle, so each
            // point's forward axis points straight out from the centre: at i = 0 the point sits at
            // (radius, 0, 0) and faces +X.
            spawnPoint.transform.localPosition = Quaternion.Euler(0, -angleDegrees, 0) * offset;
            spawnPoint.transform.localRotation = Quaternion.Euler(0, -angleDegrees + 90, 0);
        }
    }

    public float SetRotationSpeed(float rotationSpeed)
    {
        return _rotationSpeed = rotationSpeed;
    }

    public float GetRotationSpeed()
    {
        return _rotationSpeed;
    }

    public float SetShootTimer(float shootTime)
    {
        return _shootTimerWaitTime = shootTime;
    }

    public float GetShootTimer()
    {
        return _shootTimerWaitTime;
    }

    public int SetSpawnCount(int spawnCount)
    {
        return _spawnPointCount = spawnCount;
    }

    public float SetSpawnCount(float spawnCount)
    {
        return _shootTimerWaitTime;
    }
}
