/*
 * Runs a boss fight as an area that keeps spawning enemy waves until the boss dies. Entering puts
 * the area and the boss into wave combat, locks the doors and spawns the current phase's wave.
 * When the last spawned enemy dies and nothing is pending, another wave of the same phase follows
 * after waveDelay. Boss health changes move to the next phase when health falls to its threshold,
 * which cancels any scheduled wave and spawns the new one at once. The area completes only once
 * the boss is dead and no spawned enemies are alive or pending.
 */
using System.Collections;
using System.Collections.Generic;
using Doors;
using UnityEngine;

namespace Enemy
{
    public class BossWaveArea : EnemyArea
    {
        /// <summary>
        /// Ordered first to last; each later entry's healthThreshold is the health fraction (0 to
        /// 1) at or below which it begins, and entry 0's threshold is never read.
        /// </summary>
        [SerializeField] private List<BossPhase> phases = new();
        [SerializeField] private Health bossHealth;
        [SerializeField] private Enemy boss;
        [SerializeField] private float waveDelay;

        private int _currentPhaseIndex;
        private bool _bossKilled;
        private bool _inCombat;
        /// <summary>
        /// Handle of the delayed wave, or null when none is scheduled; OnCombatTriggered reads it
        /// so no second wave spawns during the delay.
        /// </summary>
        private Coroutine _scheduleCoroutine;

        /// <summary>
        /// Static, so it is shared by every boss area: whichever one last entered or left combat
        /// sets it.
        /// </summary>
        public static bool IsBossCombatActive {get; private set;}
        
        protected override void Start()
        {
            base.Start();
            bossHealth.OnDeath += OnBossDeath;
            bossHealth.OnHealthChanged += OnBossHealthChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Leaving combat here keeps the shared CombatState count balanced if the area is
            // destroyed mid-fight.
            ExitCombatState();
            if (bossHealth != null)
            {
                bossHealth.OnDeath -= OnBossDeath;
                bossHealth.OnHealthChanged -= OnBossHealthChanged;
            }
        }

        protected override void OnCombatTriggered()
        {
            // Once completed, re-entering does nothing, so the doors stay unlocked.
            if (_completed) return;

            if (!_inCombat)
            {
                _inCombat = true;
                CombatState.EnterCombat(CombatMode.Wave);
                boss.EnterCombat();
                IsBossCombatActive = true;
            }
            LockAffectedDoors();
            // A new wave spawns only if nothing is alive, pending or scheduled; otherwise survivors
            // from an earlier entry are reactivated.
            if (activeEnemies.Count == 0 && _pendingSpawns == 0 && _scheduleCoroutine == null)
            {
                SpawnNextWave();
            }
            else
            {
                foreach (var e in activeEnemies)
                    e.EnterCombat();
            }
        }

        private void OnBossHealthChanged(HealthChangedArgs args)
        {
            // Stops after the boss dies or at the last phase, which also keeps
            // phases[_currentPhaseIndex + 1] in range.
            if (_bossKilled || _currentPhaseIndex >= phases.Count - 1) return;

            float healthPercent = args.CurrentHealth / args.MaxHealth;
            // Only the next phase is tested, so at most one phase advances per change. Example:
            // thresholds 0.6 and 0.3 for phases 1 and 2, a hit to 20 of 100 gives 0.2 <= 0.6 and
            // moves to phase 1 only.
            if (healthPercent <= phases[_currentPhaseIndex + 1].healthThreshold)
                AdvancePhase();
        }

        private void AdvancePhase()
        {
            _currentPhaseIndex++;
            // Cancels the old phase's delayed wave so it does not also spawn; the new wave spawns
            // even if old enemies are alive.
            if (_scheduleCoroutine != null)
            {
                StopCoroutine(_scheduleCoroutine);
                _scheduleCoroutine = null;
            }
            SpawnNextWave();
        }

        private void OnBossDeath()
        {
            _bossKilled = true;
            if (_scheduleCoroutine != null)
            {
                StopCoroutine(_scheduleCoroutine);
            }
            TryComplete();
        }

        protected override void OnEnemyKilled(Enemy enemy)
        {
            activeEnemies.Remove(enemy);
            activeSpawnPositions.Remove(enemy);
            if (enemy != null)
            {
                enemy.EnemyDied -= OnEnemyKilled;
            }

            // After the boss dies no wave is scheduled; later kills try to complete instead.
            if (activeEnemies.Count == 0 && _pendingSpawns <= 0 && !_bossKilled)
                _scheduleCoroutine = StartCoroutine(ScheduleNextWave());
            else
                TryComplete();
        }

        private void TryComplete()
        {
            // Setting _completed makes later trigger entries do nothing.
            if (!_bossKilled || activeEnemies.Count != 0 || _pendingSpawns > 0) return;
            _completed = true;
            ExitCombatState();
            UnlockAffectedDoors();
        }

        private void ExitCombatState()
        {
            // The guard stops a second call, such as OnDestroy after TryComplete, from
            // decrementing the shared wave count twice.
            if (!_inCombat)
            {
                return;
            }

            _inCombat = false;
            IsBossCombatActive = false;
            CombatState.ExitCombat(CombatMode.Wave);
        }

        private void OnTriggerExit(Collider other)
        {
            // Only layers in lockingLayers count; for layer 8 the mask bit is 1 << 8 = 256.
            if ((lockingLayers & (1 << other.gameObject.layer)) == 0) return;
            if (!_inCombat) return;

            // Leaving mid-fight drops combat and unlocks doors without completing; survivors
            // remain and a later OnCombatTriggered reactivates them.
            _inCombat = false;
            IsBossCombatActive = false;
            CombatState.ExitCombat(CombatMode.Wave);
            UnlockAffectedDoors();
        }

        private IEnumerator ScheduleNextWave()
        {
            yield return new WaitForSeconds(waveDelay);
            // Cleared before spawning so the handle no longer counts as a scheduled wave.
            _scheduleCoroutine = null;
            SpawnNextWave();
        }

        private void SpawnNextWave()
        {
            if (phases.Count == 0)
                return;
            
            foreach (var entry in phases[_currentPhaseIndex].enemies)
            {
                for (int i = 0; i < entry.count; i++)
                {
                    // Counted before the coroutine runs so pending spawns show at once. Example:
                    // entries of 2 and 1 add 3 pending and start 3 coroutines.
                    _pendingSpawns++;
                    StartCoroutine(SpawnEnemy(entry.prefab));
                }
            }
        }
        
        /// <summary>
        /// Runs before the first scene loads, so the flag carries nothing over from a previous play
        /// session.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            IsBossCombatActive = false;
        }
    }
}
