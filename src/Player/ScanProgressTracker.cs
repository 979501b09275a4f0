using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    public class ScanProgressTracker : MonoBehaviour
    {
        public event Action<float> OnProgressChanged;

        [SerializeField]
        float baseScanTime = 1f; // seconds for a perfect close-up hold with no upgrades

        [SerializeField]
        float decaySpeed = 1f; // progress units lost per second when leaving a target

        readonly Dictionary<IScannable, float> _progressDictionary = new();
        readonly HashSet<IScannable> _currentlyHitSet = new();

        readonly List<IScannable> _keysSnapShot = new();

        /// <summary>
        /// Must be called once per frame before any RegisterHit, or targets hit last frame would be
        /// rejected as duplicates.
        /// </summary>
        public void BeginFrame()
        {
            _currentlyHitSet.Clear();
        }

        /// <summary>
        /// Called per ray hit each frame. Tracks how long this target has been hit continuously,
        /// weighted by distance and upgrade bonuses.
        /// Returns true if the scan should fire now.
        /// </summary>
        public bool RegisterHit(IScannable target, float distance, float maxDistance, float scanBonus)
        {
            // Several rays can hit the same target; only the first hit per frame adds progress.
            if (!_currentlyHitSet.Add(target))
            {
                return false;
            }

            if (!_progressDictionary.TryGetValue(target, out float progress))
            {
                _progressDictionary[target] = progress = 0f;
            }

            // Closeness runs from 1 at the origin to 0 at max range; half the range gives 0.5.
            float normDist = Mathf.Clamp01(1f - distance / maxDistance);

            // Scan rate = (1 + scanBonus) / baseScanTime, scaled by closeness and divided by the target's difficulty.

            float baseRate = 1f / baseScanTime; // progress/sec with no multipliers and close range
            // With baseScanTime 1, a bonus of 0.5, normDist 0.5 and difficulty 1, the rate is 0.75
            // per second, so a full scan takes about 1.33 s.
            float scanRate = (baseRate + baseRate * scanBonus) * normDist / target.ScanDifficulty;

            progress += scanRate * Time.deltaTime;
            _progressDictionary[target] = progress;
            OnProgressChanged?.Invoke(Mathf.Clamp01(progress));

            if (progress < 1f)
            {
                return false;
            }

            // Scan complete

            _progressDictionary.Remove(target);
            target.OnScanCompleted();

            // Completing a scan resets progress on every other target too, so only one scan
            // finishes at a time.
            _progressDictionary.Clear();
            _currentlyHitSet.Clear();

            return true;
        }

        // For any target not hit this frame (currentlyHitSet holds what the rays updated),
        // decay its progress so it recovers when the player looks away.

        void LateUpdate()
        {
            // Progress decays only for targets not hit this frame; a target is dropped once its
            // progress reaches zero.
            if (_progressDictionary.Count == 0) return;

            _keysSnapShot.Clear();
            // Keys are copied first because the dictionary is changed inside the loop.
            _keysSnapShot.AddRange(_progressDictionary.Keys);

            foreach (IScannable target in _keysSnapShot)
            {
                if (_currentlyHitSet.Contains(target)) continue;

                float progress = _progressDictionary[target];

                progress -= decaySpeed * Time.deltaTime;

                if (progress <= 0f)
                {
                    _progressDictionary.Remove(target);
                }
                else
                {
                    _progressDictionary[target] = progress;
                }
            }

            // The frame's hits are used up, so a target stops being held once scanning stops.
            _currentlyHitSet.Clear();

            float max = 0f;

            foreach (KeyValuePair<IScannable, float> kv in _progressDictionary)
            {
                if (kv.Value > max) max = kv.Value;
            }

            // The HUD shows the progress of the most advanced target.
            OnProgressChanged?.Invoke(Mathf.Clamp01(max));
        }

        public float GetProgress(IScannable target)
        {
            return _progressDictionary.GetValueOrDefault(target, 0f);
        }
    }
}
