/*
 * Holds collected keys as name-to-count pairs and raises events when keys are added or spent.
 * Doors check ContainsKeys before calling ConsumeKeys. ConsumeKeys removes one copy per listed
 * entry and drops a name once its count reaches zero, so Keys lists only names still held.
 */
using System;
using System.Collections.Generic;
using UI;
using UI.Components;
using UnityEngine;

namespace Doors
{
    public partial class KeyInventory : MonoBehaviour
    {
        /// <summary>
        /// Maps each key name to its number of copies. Names compare case-sensitively, unlike the
        /// KeyColors lookups.
        /// </summary>
        private readonly Dictionary<string, int> keys = new();

        public event Action<string> OnKeyCollected;
        public event Action<string> OnKeyConsumed;

        public IReadOnlyCollection<string> Keys => keys.Keys;

        /// <summary>How many copies of <paramref name="key"/> are currently held.</summary>
        public int CountOf(string key) =>
            keys.TryGetValue(key, out var count) ? count : 0;

        /// <summary>
        /// True only if every listed key is held; a key listed twice needs two copies.
        /// </summary>
        public bool ContainsKeys(List<string> requiredKeys) =>
            requiredKeys.TrueForAll(key => CountOf(key) >= requiredKeys.FindAll(k => k == key).Count);

        public void AddKey(string key)
        {
            keys.TryGetValue(key, out var count);
            keys[key] = count + 1;
            OnKeyCollected?.Invoke(key);
        }

        public bool ConsumeKeys(List<string> consumedKeys)
        {
            // All or nothing: no key is removed unless every entry is available, with duplicates
            // counted.
            if (!ContainsKeys(consumedKeys))
                return false;
            
            foreach (var key in consumedKeys)
            {
                if (keys[key] <= 1)
                    keys.Remove(key);
                else
                    keys[key]--;

                OnKeyConsumed?.Invoke(key);
            }
            
            return true;
        }
    }
}
