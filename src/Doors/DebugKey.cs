/*
 * Adds its serialized key to the referenced inventory and removes its own GameObject when its
 * health reports death, so destroying the target collects the key.
 */
using UnityEngine;

namespace Doors
{
    [RequireComponent(typeof(Health))]
    public class DebugKey : MonoBehaviour
    {
        private Health _health;
        
        [SerializeField] private string key;
        [SerializeField] private KeyInventory keyInventory;
        
        private void Awake()
        {
            _health = GetComponent<Health>();
            _health.OnDeath += () =>
            {
                keyInventory.AddKey(key);
                Destroy(gameObject);
            };
        }
    }
}
