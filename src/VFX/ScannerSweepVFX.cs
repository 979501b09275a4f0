/*
 * Shows a LineRenderer only between the scanner's start and stop events and redraws it every
 * LateUpdate as a 5-unit segment along sweepOrigin's forward. The start event also spawns the
 * pulse ring prefab. Subscriptions follow OnEnable and OnDisable, so a null scanner means the line
 * never appears.
 */
using Player;
using UnityEngine;

namespace VFX
{
    /// <summary>
    /// Renders a sweeping line (via LineRenderer) and spawns a brief
    /// ground pulse when the scanner sweep begins. Attach to a player
    /// child object; wire scanner and sweepOrigin in the Inspector.
    /// </summary>
    [RequireComponent(typeof(LineRenderer))]
    public class ScannerSweepVFX : MonoBehaviour
    {
        [SerializeField] private Scanner scanner;
        [SerializeField] private Transform sweepOrigin;
        [SerializeField] private float pulseDuration = 0.3f;
        [SerializeField] private float maxPulseRadius = 4f;
        [SerializeField] private GameObject pulseRingPrefab;

        private LineRenderer _line;

        private void Awake()
        {
            _line = GetComponent<LineRenderer>();
            // The line stays hidden until the first start event.
            _line.enabled = false;
        }

        private void OnEnable()
        {
            if (scanner != null)
            {
                scanner.OnScanStarted += HandleStart;
                scanner.OnScanStopped += HandleStop;
            }
        }

        private void OnDisable()
        {
            if (scanner != null)
            {
                scanner.OnScanStarted -= HandleStart;
                scanner.OnScanStopped -= HandleStop;
            }
        }

        private void HandleStart()
        {
            _line.enabled = true;

            if (pulseRingPrefab != null)
            {
                // The ring is spawned at the origin with no rotation, and nothing here destroys
                // it.
                Instantiate(pulseRingPrefab, sweepOrigin.position, Quaternion.identity);
            }
        }

        private void HandleStop()
        {
            _line.enabled = false;
        }

        /// <summary>
        /// LateUpdate reads the origin after this frame's Update movement, so the line does not
        /// trail a frame behind.
        /// </summary>
        private void LateUpdate()
        {
            if (!_line.enabled || sweepOrigin == null)
            {
                return;
            }

            _line.SetPosition(0, sweepOrigin.position);
            _line.SetPosition(1, sweepOrigin.position + sweepOrigin.forward * 5f);
        }
    }
}
