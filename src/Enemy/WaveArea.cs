/*
 * Runs wave-based encounters. Each trigger starts the current encounter, and its waves spawn one
 * after another as each is wiped out. Doors lock on trigger and unlock when the encounter's last
 * wave dies. The area then moves to the next encounter, or is done after the last unless it is
 * repeatable. An optional block area stops retriggering right after a clear until the player steps
 * out of it.
 */
using System;
using System.Collections.Generic;
using ProtocolX14.Combat;
using UnityEngine;

namespace Enemy
{
    public class WaveArea : EnemyArea
    {
        [SerializeField] protected List<EnemyEncounter> encountersEnemyPrefabs = new ();
        [SerializeField] private bool isRepeatable;
        [SerializeField] private Collider blockArea;

        protected int currentEncounterIndex;
        protected int currentWave;
        
        private bool _inCombat;
        private bool _playerInBlockArea;
        /// <summary>
        /// Set when an encounter ends with the player inside the block area, so standing there does
        /// not restart combat.
        /// </summary>
        private bool _lockedUntilBlockAreaExit;

        public static event Action<int, int> OnWaveStartedStatic; 
        public static event Action OnRoomClearedStatic;

        protected override void Start()
        {
            base.Start();
            if (blockArea != null)
            {
                var tracker = blockArea.gameObject.AddComponent<BlockAreaTracker>();
                tracker.Init(lockingLayers,
                    onEnter: () => _playerInBlockArea = true,
                    onExit:  () => { _playerInBlockArea = false; _lockedUntilBlockAreaExit = false; });
            }
        }

        private class BlockAreaTracker : MonoBehaviour
        {
            private LayerMask   _layers;
            private System.Action _onEnter, _onExit;
            public void Init(LayerMask layers, System.Action onEnter, System.Action onExit)
            { _layers = layers; _onEnter = onEnter; _onExit = onExit; }
            private void OnTriggerEnter(Collider other)
            { if ((1 << other.gameObject.layer & _layers) != 0) _onEnter?.Invoke(); }
            private void OnTriggerExit(Collider other)
            { if ((1 << other.gameObject.layer & _layers) != 0) _onExit?.Invoke(); }
        }
        
        protected override void OnCombatTriggered()
        {
            if (_completed && !isRepeatable) return;
            if (_lockedUntilBlockAreaExit) return;
            _completed = false;
                
            // Keeps each CombatState entry paired with the single exit in ExitCombatState.
            if (!_inCombat) { _inCombat = true; CombatState.EnterCombat(CombatMode.Wave); }
                
            LockAffectedDoors();

            // If enemies are alive or still spawning, a wave is already running, so they rejoin
            // combat instead of a fresh start.
            if (activeEnemies.Count == 0 && _pendingSpawns == 0)
            {
                currentWave = 0;
                SpawnNextWave();
                return;
            }

            foreach (var enemy in activeEnemies)
                enemy.EnterCombat();
        }
            
        protected override void OnEnemyKilled(Enemy enemy)
        {
            activeEnemies.Remove(enemy);
            // "is not null" bypasses Unity's overloaded equality, so a destroyed enemy's position
            // is still removed. The "!= null" check treats destroyed objects as null and skips
            // unsubscribing from them.
            if (enemy is not null)
                activeSpawnPositions.Remove(enemy);

            if (enemy != null)
                enemy.EnemyDied -= OnEnemyKilled;
                
            if (activeEnemies.Count != 0 || _pendingSpawns > 0) return;
                
            // Wave is over
            if (currentWave < encountersEnemyPrefabs[currentEncounterIndex].waves.Count)
            {
                SpawnNextWave();
            }
            else
            {
                // Encounter complete! Only the last one completes the area, so re-entry runs the next.
                _completed = currentEncounterIndex == encountersEnemyPrefabs.Count - 1;
                ExitCombatState();
                OnRoomClearedStatic?.Invoke();
                    
                // The index stops at the last encounter, so a repeatable area replays that one.
                if (currentEncounterIndex < (encountersEnemyPrefabs.Count - 1))
                    currentEncounterIndex++;

                if (blockArea != null && _playerInBlockArea)
                    _lockedUntilBlockAreaExit = true;

                UnlockAffectedDoors();
            }
        }
        
        protected override void OnDestroy()
        {
            ExitCombatState();
            base.OnDestroy();
        }

        private void ExitCombatState()
        {
            if (!_inCombat) return;
            _inCombat = false;
            CombatState.ExitCombat(CombatMode.Wave);
        }
            
        protected void SpawnNextWave()
        {
            var encounter = encountersEnemyPrefabs[currentEncounterIndex];
            // Reports a 1-based wave number and the total, e.g. (1, 3) for the first of three.
            OnWaveStartedStatic?.Invoke(currentWave + 1, encounter.waves.Count);
            foreach (var entry in encounter.waves[currentWave].enemies)
            {
                for (int i = 0; i < entry.count; i++)
                {
                    // Counted before each start, so kills from earlier spawns cannot see zero
                    // pending while this wave is still queued.
                    _pendingSpawns++;
                    StartCoroutine(SpawnEnemy(entry.prefab));
                }
            }

            currentWave++;
        }
    }
}
