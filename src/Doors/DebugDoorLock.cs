/*
 * Toggles a key lock on the referenced door whenever this object's health changes, so a lock can
 * be tested by hitting something. The first change locks with the key "LOCK", the next takes that
 * key off, and so on.
 */
using UnityEngine;

namespace Doors
{
    [RequireComponent(typeof(Health))]
    public class DebugDoorLock : MonoBehaviour
    {
        [SerializeField] private DoorController doors;

        private Health _health;
        private bool lockToggle = false;

        private void Awake()
        {
            _health = GetComponent<Health>();
            _health.OnHealthChanged += healthChangedArgs =>
            {
                // Flips on every change, damage or healing alike.
                lockToggle = !lockToggle;
            
                if (lockToggle)
                {
                    LockDoors();
                }
                
                if (!lockToggle)
                {
                    UnlockDoors();
                }
            };
        }

        private void LockDoors()
        {
            doors?.LockDoorWithKey("LOCK");
        }

        private void UnlockDoors()
        {
            doors?.UnlockDoorWithKeys(new() {"LOCK"});
        }
    }
}
