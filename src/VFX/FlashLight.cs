/*
 * Records the Light's intensity in Start, then lowers it by a fixed amount per second, so it
 * reaches zero linearly and the object destroys itself.
 */
using UnityEngine;

namespace VFX
{
    /// <summary>
    /// Fades a point light out over 0.1 seconds, then destroys the object.
    /// </summary>
    public class FlashLight : MonoBehaviour
    {
        private Light _light;
        private float _startIntensity;

        private void Start()
        {
            _light = GetComponent<Light>();
            _startIntensity = _light.intensity;
        }

        private void Update()
        {
            // The rate is start divided by 0.1 per second: intensity 8 drops 80 per second.
            // MoveTowards stops exactly at 0, so the check below fires.
            _light.intensity = Mathf.MoveTowards(
                _light.intensity, 0f,
                (_startIntensity / 0.1f) * Time.deltaTime);

            if (_light.intensity <= 0f)
            {
                Destroy(gameObject);
            }
        }
    }
}
