/*
 * Layers status effects onto the vignette, bloom, chromatic aberration and color-adjustment
 * overrides of a URP volume profile, and briefly punches the camera field of view. Awake caches
 * the overrides and their starting values. The public trigger and setter methods only store target
 * values; Update, running on unscaled time, blends or decays those values each frame and writes
 * the combined result back into the profile. Bullet time and dash ease toward on/off targets,
 * damage and heal flashes decay from a spike toward zero, and low health holds a pulsing vignette
 * while the health fraction stays under the threshold. OnDisable writes the cached starting values
 * back.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace UI
{
    /// <summary>
    /// Drives a full-screen post-processing overlay for the player's status:
    ///   - Damage flash: a red vignette pulse, decays quickly
    ///   - Heal flash: a cyan vignette tint + a bloom pop, decays slower
    ///   - Low HP: a persistent dark-red vignette + slow heart-beat pulse
    /// </summary>
    public class ScreenEffectsController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; if several instances exist, the one that awoke last is returned.
        /// </summary>
        public static ScreenEffectsController Instance { get; private set; }

        [Header("Damage Flash")]
        [SerializeField] private Color damageVignetteColor = new Color(0.8f, 0.1f, 0.05f, 1f);
        [SerializeField] private float damageVignetteIntensity = 0.15f;
        /// <summary>
        /// Decay rates are units per second of unscaled time, so with the defaults the damage
        /// vignette (0.15 at 0.6/s) fades in 0.25 s and the heal vignette (0.15 at 0.4/s) in 0.375
        /// s.
        /// </summary>
        [SerializeField] private float damageVignetteDecay = 0.6f;
        [SerializeField, Range(0f, 1f)] private float damageChromaticAberration = 0.22f;
        [SerializeField] private float damageChromaticAberrationDecay = 0.7f;
        [SerializeField] private float damageFovOffset = -2f;
        /// <summary>
        /// Return speeds are degrees per second; a -2 punch returning at 12/s ends after about 0.16
        /// s, when it falls below the 0.05 snap distance in Update.
        /// </summary>
        [SerializeField] private float damageFovReturn = 12f;

        [Header("Heal Flash")]
        [SerializeField] private Color healVignetteColor = new Color(0f, 0.6f, 0.7f, 1f);
        [SerializeField] private float healVignetteIntensity = 0.15f;
        [SerializeField] private float healVignetteDecay = 0.4f;
        [SerializeField] private float healBloomSpike = 3f;
        [SerializeField] private float healBloomDecay = 4f;
        [SerializeField] private float healFovOffset = 1.5f;
        [SerializeField] private float healFovReturn = 8f;

        [Header("Low HP Vignette")]
        [SerializeField] private Color lowHpVignetteColor = new Color(0.5f, 0f, 0f, 1f);
        [SerializeField, Range(0f, 1f)] private float lowHpThreshold = 0.25f;
        /// <summary>
        /// Vignette intensity added at zero health; SetHealthPercent lowers it linearly to zero at
        /// lowHpThreshold.
        /// </summary>
        [SerializeField] private float lowHpVignetteMax = 0.2f;
        [SerializeField] private float lowHpPulseFrequency = 4f;
        [SerializeField] private float lowHpPulseAmplitude = 0.06f;

        [Header("Bullet Time")]
        [SerializeField] private Color bulletTimeVignetteColor = new Color(0.02f, 0.1f, 0.7f, 1f);
        [SerializeField] private float bulletTimeVignetteIntensity = 0.55f;
        [SerializeField, Range(0f, 1f)] private float bulletTimeChromaticAberration = 0.7f;
        [SerializeField] private float bulletTimeSaturation = -85f;
        /// <summary>
        /// Blend speeds are blend units per second, so 6 reaches full bullet time in about 0.17 s
        /// and the dash speed of 30 in about 0.03 s.
        /// </summary>
        [SerializeField] private float bulletTimeBlendSpeed = 6f;

        [Header("Dash")]
        [SerializeField] private Color dashVignetteColor = new Color(0.8f, 0.9f, 1f, 1f);
        [SerializeField] private float dashVignetteIntensity = 0.22f;
        [SerializeField, Range(0f, 1f)] private float dashChromaticAberration = 0.45f;
        [SerializeField] private float dashBloomSpike = 0.8f;
        [SerializeField] private float dashBlendSpeed = 30f;

        /// <summary>
        /// The overrides are edited on this profile directly, which is why OnDisable writes the
        /// starting values back.
        /// </summary>
        [SerializeField] private VolumeProfile volumeProfile;
        [SerializeField] private Camera mainCamera;

        // Cached overrides
        private Vignette _vignette;
        private Bloom _bloom;
        private ChromaticAberration _chromaticAberration;
        private ColorAdjustments _colorAdjustments;

        // Base values read from the profile (restored on disable)
        private Color _baseVignetteColor;
        private float _baseVignetteIntensity;
        private float _baseBloomIntensity;
        private float _baseChromaticAberration;
        private float _baseColorSaturation;

        // Active flash states
        private float _bulletTimeBlend;
        private float _dashBlend;
        private bool _dashActive;

        /// <summary>
        /// Shared by damage and heal flashes: whichever was triggered last overwrites color,
        /// strength and decay rate, so the two never add up.
        /// </summary>
        private Color _vignettePulseColor;
        private float _vignettePulse;
        private float _vignettePulseDecay;
        private float _vignetteLowHp;
        private float _bloomSpike;
        private float _bloomSpikeDecay;
        private float _chromaticSpike;
        private float _chromaticSpikeDecay;
        private float _fovPunchOffset;
        private float _fovPunchReturn;
        /// <summary>
        /// Field of view the punch offset is measured from, re-read at the start of each punch.
        /// </summary>
        private float _baseFov;
        private bool _hasFovPunch;

        private void Awake()
        {
            Instance = this;

            if (mainCamera == null)
                mainCamera = Camera.main;

            if (mainCamera != null)
                _baseFov = mainCamera.fieldOfView;

            CacheOverrides();
        }

        private void CacheOverrides()
        {
            // Without a profile every override stays null, so Update only drives the FOV punch.
            if (volumeProfile == null) return;

            // TryGet leaves the out field null when the profile lacks that override, and every
            // later write checks for null; the matching base value then stays at its default.
            if (volumeProfile.TryGet(out _vignette))
            {
                _baseVignetteColor = _vignette.color.value;
                _baseVignetteIntensity = _vignette.intensity.value;
            }
            if (volumeProfile.TryGet(out _bloom))
                _baseBloomIntensity = _bloom.intensity.value;
            if (volumeProfile.TryGet(out _chromaticAberration))
                _baseChromaticAberration = _chromaticAberration.intensity.value;
            if (volumeProfile.TryGet(out _colorAdjustments))
                _baseColorSaturation = _colorAdjustments.saturation.value;
        }

        private void OnDisable()
        {
            if (_vignette != null)
            {
                _vignette.color.value = _baseVignetteColor;
                _vignette.intensity.value = _baseVignetteIntensity;
            }
            if (_bloom != null)
                _bloom.intensity.value = _baseBloomIntensity;
            if (_chromaticAberration != null)
                _chromaticAberration.intensity.value = _baseChromaticAberration;
            if (_colorAdjustments != null)
                _colorAdjustments.saturation.value = _baseColorSaturation;
            if (mainCamera != null)
                mainCamera.fieldOfView = _baseFov;
        }

        private void Update()
        {
            // Unscaled time keeps fades and pulses independent of Time.timeScale.
            float dt = Time.unscaledDeltaTime;

            // Blend bullet time using the shared TimeManager state.
            float bulletTimeTarget = TimeManager.IsSlowMotionActive() ? 1f : 0f;
            // MoveTowards ramps linearly toward 0 or 1 at a fixed speed, so toggling mid-blend
            // reverses smoothly from the current value.
            _bulletTimeBlend = Mathf.MoveTowards(_bulletTimeBlend, bulletTimeTarget, bulletTimeBlendSpeed * dt);

            Color color = Color.Lerp(_baseVignetteColor, bulletTimeVignetteColor, _bulletTimeBlend);
            // Bullet time and dash add to the base intensity; the flash and low-HP amounts are
            // added on top further down.
            float intensity = _baseVignetteIntensity + bulletTimeVignetteIntensity * _bulletTimeBlend;

            if (_colorAdjustments != null)
                _colorAdjustments.saturation.value = _baseColorSaturation + bulletTimeSaturation * _bulletTimeBlend;

            // Blend Dash visual using the external dash-active flag.
            float dashTarget = _dashActive ? 1f : 0f;
            _dashBlend = Mathf.MoveTowards(_dashBlend, dashTarget, dashBlendSpeed * dt);

            if (_dashBlend > 0f)
            {
                color = Color.Lerp(color, dashVignetteColor, _dashBlend);
                intensity += dashVignetteIntensity * _dashBlend;
            }

            // While any dash blend remains, bloom follows the dash and the heal bloom spike only
            // keeps decaying unseen; the later bloom block writes only once the dash blend is back
            // to zero.
            if (_bloom != null && _dashBlend > 0f)
                _bloom.intensity.value = _baseBloomIntensity + dashBloomSpike * _dashBlend;

            if (_vignettePulse > 0f)
            {
                _vignettePulse = Mathf.MoveTowards(_vignettePulse, 0f, _vignettePulseDecay * dt);
            }

            // Flash and low-HP vignettes take the larger of the two rather than summing. With a
            // low-HP level of 0.12 and amplitude 0.06, the sine swings the term between 0.06 and
            // 0.18.
            float vignetteTotal = Mathf.Max(_vignettePulse, _vignetteLowHp);

            if (_vignetteLowHp > 0f)
            {
                vignetteTotal += Mathf.Sin(Time.unscaledTime * lowHpPulseFrequency) * lowHpPulseAmplitude;
            }

            if (_vignette != null)
            {
                // A flash stronger than the low-HP level shows its own color, otherwise low HP
                // shows its color, otherwise the bullet-time/dash blend; the chosen color replaces
                // that blend, but the bullet-time and dash intensity is still added.
                Color blendedColor = _vignettePulse > _vignetteLowHp ? _vignettePulseColor : (_vignetteLowHp > 0f ? lowHpVignetteColor : color);
                _vignette.color.value = blendedColor;
                // Max keeps the sine swing from subtracting below the base intensity when the
                // low-HP level is small.
                _vignette.intensity.value = intensity + Mathf.Max(0f, vignetteTotal);
            }

            if (_chromaticSpike > 0f)
            {
                _chromaticSpike = Mathf.MoveTowards(_chromaticSpike, 0f, _chromaticSpikeDecay * dt);
            }

            if (_chromaticAberration != null)
            {
                // Sources are summed and clamped to 0..1; full bullet time (0.7) plus full dash
                // (0.45) already exceeds 1 before the base value is added.
                _chromaticAberration.intensity.value = Mathf.Clamp01(
                    _baseChromaticAberration + _chromaticSpike + bulletTimeChromaticAberration *
                    _bulletTimeBlend + dashChromaticAberration * _dashBlend
                );
            }

            if (_bloomSpike > 0f)
            {
                _bloomSpike = Mathf.MoveTowards(_bloomSpike, 0f, _bloomSpikeDecay * dt);
            }

            if (_bloom != null && _dashBlend <= 0f)
            {
                _bloom.intensity.value = _baseBloomIntensity + _bloomSpike;
            }

            if (_hasFovPunch && mainCamera != null)
            {
                _fovPunchOffset = Mathf.MoveTowards(_fovPunchOffset, 0f, _fovPunchReturn * dt);
                mainCamera.fieldOfView = _baseFov + _fovPunchOffset;

                // Snapping below 0.05 lands exactly on the base FOV and clears the flag so new
                // punches are accepted again.
                if (Mathf.Abs(_fovPunchOffset) < 0.05f)
                {
                    mainCamera.fieldOfView = _baseFov;
                    _hasFovPunch = false;
                }
            }
        }

        /// <summary>
        /// Restarts the shared vignette pulse and the chromatic spike at full strength and starts
        /// an FOV narrowing; repeated calls reset these values rather than stack them.
        /// </summary>
        public void TriggerDamageFlash()
        {
            _vignettePulseColor = damageVignetteColor;
            _vignettePulse = damageVignetteIntensity;
            _vignettePulseDecay = damageVignetteDecay;
            _chromaticSpike = damageChromaticAberration;
            _chromaticSpikeDecay = damageChromaticAberrationDecay;
            TriggerFovPunch(damageFovOffset, damageFovReturn);
        }

        /// <summary>
        /// Replaces any damage flash still fading in the shared pulse and adds a bloom spike of 3
        /// that decays at 4/s, lasting 0.75 s.
        /// </summary>
        public void TriggerHealFlash()
        {
            _vignettePulseColor = healVignetteColor;
            _vignettePulse = healVignetteIntensity;
            _vignettePulseDecay = healVignetteDecay;
            _bloomSpike = healBloomSpike;
            _bloomSpikeDecay = healBloomDecay;
            TriggerFovPunch(healFovOffset, healFovReturn);
        }

        /// <summary>
        /// Only stores the flag; Update eases the dash look in or out toward it.
        /// </summary>
        public void SetDashActive(bool active)
        {
            _dashActive = active;
        }

        /// <summary>
        /// Expects health as a 0..1 fraction. With threshold 0.25 and max 0.2, percent 0.1 gives t
        /// = 0.4 and a low-HP vignette of 0.12; percent 0 gives 0.2. Mathf.Lerp clamps t, so
        /// negative values also give the maximum.
        /// </summary>
        public void SetHealthPercent(float percent)
        {
            if (percent < lowHpThreshold)
            {
                _vignetteLowHp = Mathf.Lerp(lowHpVignetteMax, 0f, percent / lowHpThreshold);
            }
            else
            {
                _vignetteLowHp = 0f;
            }
        }

        private void TriggerFovPunch(float offset, float returnSpeed)
        {
            // A punch in progress blocks a new one, so a second hit during the return is dropped
            // rather than restarting it.
            if (mainCamera == null || _hasFovPunch) return;
            // Capturing the current FOV means any FOV change made elsewhere between punches
            // becomes the new base, and OnDisable restores that value.
            _baseFov = mainCamera.fieldOfView;
            _fovPunchOffset = offset;
            _fovPunchReturn = returnSpeed;
            _hasFovPunch = true;
        }
    }
}
