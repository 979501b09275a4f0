/*
 * Base for combat areas that spawn enemies and lock doors when something on the locking layers
 * enters the trigger. Subclasses decide what a trigger or a kill means; this class supplies
 * spawning and door locking. Each spawn plays particles at a chosen point, waits, then creates the
 * enemy there. It records the enemy in activeEnemies and activeSpawnPositions, which later spawn
 * choices read to spread enemies out. A failed spawn is reported as a null kill.
 */
using ProtocolX14.Combat;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Doors;

namespace Enemy
{
    public abstract class EnemyArea : MonoBehaviour
    {
        [SerializeField] private List<DoorController> affectedDoors = new();
        [SerializeField] private List<Enemy> initialEnemies = new();
        [SerializeField] private int spawnAttempts = 20;
        [SerializeField] private float minSpawnDistance = 2f;
        [SerializeField] protected LayerMask lockingLayers;
        [SerializeField] private List<Collider> spawnAreas = new();
        [SerializeField] ParticleSystem enemySpawnParticleSystem;
        [SerializeField] private float spawningSeconds;

        protected readonly List<Enemy> activeEnemies = new();
        protected readonly Dictionary<Enemy, Vector3> activeSpawnPositions = new();
        /// <summary>
        /// Callers raise this before starting each SpawnEnemy, and it drops when the wait ends, so
        /// a subclass can tell a wave is still arriving.
        /// </summary>
        protected int _pendingSpawns;
        protected bool _completed;


        /// <summary>
        /// Footprint of each spawn area's bounds on the XZ plane, computed once in Start.
        /// </summary>
        private float[] _areaXZSizes;
        private float[] _weights;

        protected abstract void OnCombatTriggered();

        protected abstract void OnEnemyKilled(Enemy enemy);

        protected virtual void OnDestroy()
        {
            StopAllCoroutines();
        }

        protected virtual void Start()
        {
            _areaXZSizes = new float[spawnAreas.Count];
            _weights = new float[spawnAreas.Count];

            for (int i = 0; i < spawnAreas.Count; i++)
            {
                var b = spawnAreas[i].bounds;
                _areaXZSizes[i] = (b.max.x - b.min.x) * (b.max.z - b.min.z);
            }

            // Preplaced enemies are tracked like spawned ones but leave combat until the area
            // triggers. They get no spawn position, so they do not affect area weighting.
            foreach (var enemy in initialEnemies)
            {
                activeEnemies.Add(enemy);
                enemy.EnemyDied += OnEnemyKilled;
                enemy.LeaveCombat();
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if ((1 << other.gameObject.layer & lockingLayers) == 0) return;

            OnCombatTriggered();
        }

        protected IEnumerator SpawnEnemy(GameObject prefab)
        {
            var spawnPos = GetRandomSpawnPoint();
            var spawnParticleSystemInstance = Instantiate(enemySpawnParticleSystem, spawnPos, Quaternion.identity);
            spawnParticleSystemInstance.Play();
            yield return new WaitForSeconds(spawningSeconds);
            Destroy(spawnParticleSystemInstance.gameObject);
            // Lowered before the enemy exists, so a null kill reported below already sees this
            // spawn as finished.
            _pendingSpawns--;

            var go = Factory.GenericRuntimeFactory.Create(prefab, spawnPos, Quaternion.identity);
            // A failed creation counts as a null kill so the subclass can still finish the wave.
            if (!go) { OnEnemyKilled(null); yield break; }

            var enemy = go.GetComponent<Enemy>();
            if (!enemy) { OnEnemyKilled(null); yield break; }

            activeSpawnPositions[enemy] = spawnPos;
            activeEnemies.Add(enemy);
            enemy.EnemyDied += OnEnemyKilled;
            enemy.EnterCombat();
        }

        private Vector3 GetRandomSpawnPoint()
        {
            int areaIndex = SelectWeightedArea();
            var bounds = spawnAreas[areaIndex].bounds;

            for (int i = 0; i < spawnAttempts; i++)
            {
                float x = Random.Range(bounds.min.x, bounds.max.x);
                float z = Random.Range(bounds.min.z, bounds.max.z);

                // Accepted only if the NavMesh has a point within 1 unit of the sample at the
                // bounds' centre height, that point lies inside the bounds, and it keeps
                // minSpawnDistance from every recorded spawn.
                if (UnityEngine.AI.NavMesh.SamplePosition(
                        new Vector3(x, bounds.center.y, z),
                        out var hit, 1f, UnityEngine.AI.NavMesh.AllAreas)
                    && bounds.Contains(hit.position)
                    && IsFarEnoughFromOtherSpawns(hit.position))
                    return hit.position;
            }

            Debug.LogWarning($"[EnemyArea] No valid spawn position found after {spawnAttempts} attempts.", this);
            // After all attempts, falls back to the bounds centre, which gets no NavMesh or
            // distance check.
            return bounds.center;
        }

        private int SelectWeightedArea()
        {
            float totalWeight = 0f;
            for (int i = 0; i < spawnAreas.Count; i++)
            {
                int count = CountSpawnsInArea(spawnAreas[i].bounds);
                // Larger and emptier areas weigh more. Example: area A of 100 with one enemy
                // weighs 50, area B of 40 with none weighs 40; a cursor between 0 and 90 picks A
                // up to 50 and B above that.
                _weights[i] = _areaXZSizes[i] / (count + 1);
                totalWeight += _weights[i];
            }

            float cursor = Random.Range(0f, totalWeight);
            float running = 0f;
            for (int i = 0; i < _weights.Length - 1; i++)
            {
                running += _weights[i];
                if (cursor <= running) return i;
            }
            // The last area takes whatever the loop does not claim, including a cursor that
            // rounding pushes past the running total.
            return _weights.Length - 1;
        }

        private int CountSpawnsInArea(Bounds bounds)
        {
            int count = 0;
            foreach (var pos in activeSpawnPositions.Values)
                if (bounds.Contains(pos)) count++;
            return count;
        }

        private bool IsFarEnoughFromOtherSpawns(Vector3 candidate)
        {
            foreach (var existingPos in activeSpawnPositions.Values)
                if (Vector3.Distance(candidate, existingPos) < minSpawnDistance)
                    return false;
            return true;
        }

        protected void LockAffectedDoors()
        {
            foreach (var door in affectedDoors)
            {
                door.CombatLockDoor();
            }
        }

        protected void UnlockAffectedDoors()
        {
            foreach (var door in affectedDoors)
            {
                door.CombatUnlockDoor();
            }
        }
    }
}
