/*
 * Animates the light's intensity and color each frame from player health and scanner state. Event
 * handlers cache a health fraction and a scanning flag. Update combines a Perlin-noise flicker,
 * which gets faster and stronger at low health, with a brighter scan color and intensity.
 */
using System;
using UnityEngine;

namespace Player
{
    [RequireComponent(typeof(Light))]
    public class PlayerFlashlight : MonoBehaviour
    {
        [SerializeField] private Health playerHealth;
        [SerializeField] private Scanner scanner;

        [SerializeField] private float baseIntensity = 5f;
        [SerializeField] private float scanIntensityMultiplier = 1.5f;
        [SerializeField] private float baseFlickerAmplitude = 0.05f;
        [SerializeField] private float baseFlickerFrequency = 1f;
        [SerializeField] private float lowHpThreshold = 0.3f;

        private Light _light;
        private Color _baseColor;
        private Color _scanColor = new Color(0.6f, 1f, 1f);
        private float _noiseSeed;
        /// <summary>
        /// Starting at 1 means no low-health flicker until the first health event arrives.
        /// </summary>
        private float _hpFraction = 1f;
        private bool _isScanning;

        private void Awake()
        {
            _light = GetComponent<Light>();
            _baseColor = _light.color;
            // A random seed offsets the noise, so separate lights do not flicker in step.
            _noiseSeed = UnityEngine.Random.value * 1000f;
        }

        private void OnEnable()
        {
            if (playerHealth != null)
                playerHealth.OnHealthChanged += HandleHealthChanged;
            if (scanner != null)
            {
                scanner.OnScanStarted += HandleScanStarted;
                scanner.OnScanStopped += HandleScanStopped;
            }
        }

        private void OnDisable()
        {
            if (playerHealth != null)
                playerHealth.OnHealthChanged -= HandleHealthChanged;
            if (scanner != null)
            {
                scanner.OnScanStarted -= HandleScanStarted;
                scanner.OnScanStopped -= HandleScanStopped;
            }
        }

        private void HandleHealthChanged(HealthChangedArgs args)
        {
            // A zero or negative max health gives a fraction of 0, which counts as low health.
            _hpFraction = args.MaxHealth > 0f ? args.CurrentHealth / args.MaxHealth : 0f;
        }

        private void HandleScanStarted() => _isScanning = true;

        private void HandleScanStopped() => _isScanning = false;

        private void Update()
        {
            // With threshold 0.3, a fraction of 0.25 selects 2 and 0.3 selects 1.
            float lowHpMultiplier = _hpFraction < lowHpThreshold ? 2f : 1f;

            // below the low-hp threshold the flicker gets eight times faster and twice as strong
            float lowHpCubed = lowHpMultiplier * lowHpMultiplier * lowHpMultiplier;
            float flickerFrequency = baseFlickerFrequency * lowHpCubed;
            float flickerAmplitude = baseFlickerAmplitude * lowHpMultiplier;
            // PerlinNoise returns roughly 0 to 1, so subtracting 0.5 centers it near zero.
            float noise = Mathf.PerlinNoise(_noiseSeed + Time.time * flickerFrequency, 0f) - 0.5f;
            // Flicker spans about 1 ± amplitude. Base 0.05 gives about 0.95 to 1.05, and low
            // health gives 0.9 to 1.1.
            float flicker = 1f + noise * 2f * flickerAmplitude;

            float scanMul = _isScanning ? scanIntensityMultiplier : 1f;
            // While scanning, the defaults give about 5 × 1.5 = 7.5 before flicker.
            _light.intensity = baseIntensity * flicker * scanMul;
            _light.color = _isScanning ? _scanColor : _baseColor;
        }
    }
}
