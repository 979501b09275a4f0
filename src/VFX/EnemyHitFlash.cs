using System.Collections.Generic;
using UnityEngine;

namespace VFX
{
    /// <summary>
    /// Flashes every enemy model white for a brief moment when it's hit. Bootstraps
    /// itself after the first scene loads. Renderers flash through a rendering-layer bit
    /// drawn by a RendererFeature, avoiding a material swap per hit.
    /// </summary>
    public class EnemyHitFlash : MonoBehaviour
    {
        /// <summary>
        /// Must match the rendering-layer bit the flash RendererFeature draws.
        /// </summary>
        private const uint HitFlashLayerBit = 1u << 9;
        private const float FlashSeconds = 0.1f;

        /// <summary>
        /// Flashing mirrors whether the bit is currently set, so SetFlash can skip redundant
        /// writes.
        /// </summary>
        private class FlashEntry
        {
            public Renderer[] Renderers;
            public float EndTime;
            public bool Flashing;
        }

        private readonly Dictionary<Health, FlashEntry> _entries = new Dictionary<Health, FlashEntry>();
        /// <summary>
        /// Reused each frame to avoid modifying the dictionary while iterating it.
        /// </summary>
        private readonly List<Health> _toRemove = new List<Health>();

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Bootstrap()
        {
            GameObject singleton = new GameObject("Enemy Hit Flash");
            // Survives scene loads, so the static event subscriptions live for the whole session.
            DontDestroyOnLoad(singleton);
            singleton.AddComponent<EnemyHitFlash>();
        }

        private void OnEnable()
        {
            Health.OnAnyDamaged += OnDamaged;
            Health.OnAnyDeath += OnDeath;
        }

        private void OnDisable()
        {
            Health.OnAnyDamaged -= OnDamaged;
            Health.OnAnyDeath -= OnDeath;

            // Turns off any flash still on so no renderer keeps the bit after this component
            // stops.
            foreach (FlashEntry entry in _entries.Values)
            {
                SetFlash(entry, false);
            }
            _entries.Clear();
        }

        private void OnDestroy()
        {
            // Covers disable paths where OnDisable may not run; the listeners
            // receive no further events once this object is gone.
            Health.OnAnyDamaged -= OnDamaged;
            Health.OnAnyDeath -= OnDeath;
        }

        private void OnDamaged(Health health)
        {
            // Only objects with an Enemy component flash; other Health owners such as the player
            // are ignored.
            if (health == null || !health.TryGetComponent(out Enemy.Enemy _))
            {
                return;
            }

            if (!_entries.TryGetValue(health, out FlashEntry entry))
            {
                entry = new FlashEntry
                {
                    // Grabbed once per enemy - the models don't change after spawn.
                    Renderers = health.GetComponentsInChildren<Renderer>()
                };
                _entries[health] = entry;
            }

            // A repeated hit extends the flash by resetting the end time rather than stacking.
            entry.EndTime = Time.time + FlashSeconds;
            SetFlash(entry, true);
        }

        private void OnDeath(Health health)
        {
            if (health == null || !_entries.TryGetValue(health, out FlashEntry entry))
            {
                return;
            }

            // Killing damage only reports OnDamaged once, and that event runs before
            // Die() flips GameSceneManager.IsPaused, so flashing would otherwise sit
            // through the kill slow-mo unscaled and snap off the instant it ends.
            SetFlash(entry, false);
            _entries.Remove(health);
        }

        private void Update()
        {
            if (_entries.Count == 0)
            {
                return;
            }

            // Uses scaled time, so a flash lasts longer in game seconds during slow-motion.
            float now = Time.time;
            _toRemove.Clear();

            foreach (KeyValuePair<Health, FlashEntry> pair in _entries)
            {
                Health health = pair.Key;
                FlashEntry entry = pair.Value;

                // A destroyed Health compares equal to null under Unity's overloaded equality, but
                // the stale reference still works as the dictionary key for removal.
                if (health == null)
                {
                    _toRemove.Add(health);
                    continue;
                }
                if (entry.Flashing && now >= entry.EndTime)
                {
                    SetFlash(entry, false);
                }
            }

            foreach (Health health in _toRemove)
            {
                _entries.Remove(health);
            }
        }

        private static void SetFlash(FlashEntry entry, bool on)
        {
            if (entry.Flashing == on)
            {
                return;
            }
            entry.Flashing = on;

            // Renderers are captured once; ones destroyed since are skipped.
            foreach (Renderer r in entry.Renderers)
            {
                if (r == null)
                {
                    continue;
                }

                if (on)
                {
                    r.renderingLayerMask |= HitFlashLayerBit;
                }
                else
                {
                    r.renderingLayerMask &= ~HitFlashLayerBit;
                }
            }
        }
    }
}
