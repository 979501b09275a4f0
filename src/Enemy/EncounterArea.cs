/*
 * Locks a room around a fixed set of placed enemies until all are killed. Start makes the enemies
 * idle and listens for their deaths; when a collider on a locking layer enters while enemies
 * remain, the area joins encounter combat, locks its doors and activates the enemies. The last
 * death leaves combat and unlocks the doors.
 */
using System.Collections.Generic;
using Doors;
using UnityEngine;

namespace Enemy
{
    public class EncounterArea : MonoBehaviour
    {
        [SerializeField] private List<Enemy> enemies = new();
        [SerializeField] private List<DoorController> affectedDoors = new();
        [SerializeField] private LayerMask lockingLayers;

        private bool _inCombat;

        private void Start()
        {
            foreach (var e in enemies)
            {
                e.EnemyDied += OnEnemyKilled;
                // Enemies stay idle until the player enters.
                e.LeaveCombat();
            }
        }

        private void OnDestroy()
        {
            // Leaves combat if still active so the shared encounter count stays balanced.
            ExitCombatState();
        }

        private void OnEnemyKilled(Enemy enemy)
        {
            enemy.EnemyDied -= OnEnemyKilled;
            enemies.Remove(enemy);

            // Count reaches zero only after every listed enemy has died.
            if (enemies.Count == 0)
            {
                ExitCombatState();
                UnlockAffectedDoors();
            }
        }

        private void OnPlayerEntered()
        {
            // Counted once in CombatState however often the player enters; doors and enemies are
            // re-locked and re-activated each time.
            if (!_inCombat)
            {
                _inCombat = true;
                CombatState.EnterCombat(CombatMode.Encounter);
            }
            LockAffectedDoors();
            EnableEnemyBehavior();
        }

        private void ExitCombatState()
        {
            if (!_inCombat)
            {
                return;
            }

            _inCombat = false;
            CombatState.ExitCombat(CombatMode.Encounter);
        }

        private void EnableEnemyBehavior()
        {
            foreach (var enemy in enemies)
                enemy.EnterCombat();
        }

        private void LockAffectedDoors()
        {
            foreach (var door in affectedDoors)
                door.CombatLockDoor();
        }

        private void UnlockAffectedDoors()
        {
            foreach (var door in affectedDoors)
                door.CombatUnlockDoor();
        }

        private void OnTriggerEnter(Collider other)
        {
            // The Count check keeps a cleared room from locking again.
            if (enemies.Count > 0 && (lockingLayers & (1 << other.gameObject.layer)) != 0)
                OnPlayerEntered();
        }
    }
}
