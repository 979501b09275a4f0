/*
 * Cone scanner. While scanning, each LateUpdate casts rayCount + 1 rays spread over angle degrees
 * around the object's forward, out to the boosted range. Each ray that hits a target layer is
 * passed to ScanProgressTracker, and the local-space end points go to ScannerVisuals to draw the
 * cone. When the tracker reports a completed scan, scanning stops. If the scanned object carries
 * an Enemy, EnemyScanned and OnScanCompleted are raised. StartScanning and StopScanning toggle
 * IsScanning and raise the start and stop events once per transition.
 */
using System;
using Player.Weapons;
using UnityEngine;
using UnityEngine.Serialization;

namespace Player
{
    [RequireComponent(typeof(ScannerVisuals), typeof(ScanProgressTracker))]
    public class Scanner : MonoBehaviour
    {
        /// <summary>
        /// The number of objects checked, starting at the hit collider and moving upward, when
        /// looking for an IScannable.
        /// </summary>
        const int MAX_HIERARCHY_LEVEL = 5;

        // Visual triggers
        public event Action OnScanStarted;
        public event Action OnScanStopped;

        // Event for external subscribers (e.g. HUD elements).
        public event Action OnScanCompleted;
        public EventHandler<EnemyScannedEventArgs> EnemyScanned;
        
        /// <summary>
        /// Passed to the tracker as scanBonus: 0.5 makes progress build 1.5 times as fast.
        /// </summary>
        public float scanStrengthBonus;
        
        [FormerlySerializedAs("shotsDelay")] 
        [SerializeField]
        float scanDelay = 1f;

        [SerializeField] 
        float scanTime = 1f;

        /// <summary>
        /// Multiplies baseRange, e.g. 1.2 turns 5 units into 6.
        /// </summary>
        public float scanRangePercentageBonus = 1.0f;
        [SerializeField] 
        float angle = 45f;

        [FormerlySerializedAs("range")] 
        [SerializeField] 
        float baseRange = 5f;
        
        [SerializeField] 
        int rayCount = 32;
        
        [SerializeField] 
        Transform scanOrigin;
        public LayerMask obstacleLayers;
        public LayerMask targetLayers;
            
        float Range => baseRange * scanRangePercentageBonus;
        public bool IsScanning { get; private set; }
        ScannerVisuals _visuals;
        ScanProgressTracker _progressTracker;
        Vector3[] _scanPoints;
        bool _wasScanning;

        void FinishScanning()
        {
            IsScanning = false;
            _wasScanning = false;
            OnScanStopped?.Invoke();
        }
        
        void Awake()
        {
            _visuals = GetComponent<ScannerVisuals>();
            _progressTracker = GetComponent<ScanProgressTracker>();
            // One slot per ray, because rayCount segments across the angle need rayCount + 1 rays.
            // The array is sized once here.
            _scanPoints = new Vector3[rayCount + 1];
        }
        

        void ScanCompleted(IScannable s)
        {
            // Scanning is stopped before the events fire, so handlers already see IsScanning as
            // false.
            FinishScanning();

            // Completing a scannable that is not an Enemy stops the scan but raises no completion
            // events.
            if (s.Transform.TryGetComponent(out Enemy.Enemy en))
            {
                var args = new EnemyScannedEventArgs(en);
                
                EnemyScanned?.Invoke(this, args);
                OnScanCompleted?.Invoke();
            }
        }

        public void StartScanning()
        {
            if (IsScanning) return;
            
            IsScanning = true;

            OnScanStarted?.Invoke();
        }

        public void StopScanning()
        {
            if (!IsScanning) return;

            FinishScanning();
        }
        Vector3[] Scan()
        {
            // Example: angle 45 with 32 rays gives a step of 1.40625 degrees, from -22.5 to +22.5.
            float step = angle / rayCount;
            float start = -angle / 2;

            // Slots not written after an early break stay at zero, the local origin.
            Array.Clear(_scanPoints, 0, _scanPoints.Length);

            for (int i = 0; i <= rayCount; i++)
            {
                float rayAngle = start + step * i;
                // Rotating about the world Y axis fans the rays sideways around forward.
                Vector3 rayDirection = Quaternion.Euler(0, rayAngle, 0) * transform.forward;
                Vector3 scanPoint = scanOrigin.position + rayDirection * Range;

                // Obstacles are in the mask too, so a wall in front of a target stops the ray
                // first. Trigger colliders are ignored.
                if (Physics.Raycast(scanOrigin.position, rayDirection, out RaycastHit hit, Range, obstacleLayers | targetLayers, QueryTriggerInteraction.Ignore))
                {
                    scanPoint = hit.point;

                    // Layer bit test: only hits on targetLayers are checked for a scannable.
                    if (((1 << hit.collider.gameObject.layer) & targetLayers) != 0 && TryGetScannable(hit.collider.gameObject, out IScannable scannable)) 
                    { 
                        if (_progressTracker.RegisterHit(scannable, hit.distance, Range, scanStrengthBonus)) 
                        {
                            ScanCompleted(scannable);
                            // The remaining rays are skipped and this ray's slot stays zero,
                            // because the completed scan has already cleared all of the tracker's
                            // progress.
                            break; 
                        }
                    }
                }

                // Stored in this object's local space, which is the space ScannerVisuals on the
                // same object draws in.
                _scanPoints[i] = transform.InverseTransformPoint(scanPoint);
            }

            return _scanPoints;
        }

        static bool TryGetScannable(GameObject origin, out IScannable scannable)
        {
            // walk up at most MAX_HIERARCHY_LEVEL levels
            GameObject current = origin;

            for (int i = 0; i < MAX_HIERARCHY_LEVEL; i++)
            {
                if (current.TryGetComponent(out scannable))
                {
                    return true;
                }

                if (!current.transform.parent)
                {
                    break;
                }

                // A parent whose name contains Physics is stepped over and its own parent is used;
                // this still counts as one level.
                if (current.transform.parent.name.Contains("Physics", StringComparison.OrdinalIgnoreCase))
                {
                    current = current.transform.parent.parent.gameObject;
                }
                else
                {
                    current = current.transform.parent.gameObject;
                }
            }

            scannable = null;
            return false;
        }

        void LateUpdate()
        {
            if (IsScanning)
            {
                _wasScanning = true;
                // The tracker's per-frame hit set is cleared before this frame's rays register
                // hits.
                _progressTracker.BeginFrame();

                var points = Scan();
                
                if (_visuals)
                {
                    _visuals.BuildMesh(points, transform.InverseTransformPoint(scanOrigin.position));
                }
            }
            else
            {
                if (_wasScanning)
                {
                    _wasScanning = false;
                    OnScanStopped?.Invoke();
                }
                
                // The cone mesh is cleared on every frame that is not scanning.
                _visuals.DiscardMesh();
            }
        }

        public class EnemyScannedEventArgs : EventArgs
        {
            public Enemy.Enemy EnemyController { get; }

            public EnemyScannedEventArgs(Enemy.Enemy enemyController)
            {
                EnemyController = enemyController;
            }
        }
    }
}
