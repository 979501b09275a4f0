using System.Collections;
using UnityEngine;

namespace VFX
{
    /// <summary>
    /// Plays a brief red rim-light pulse on an enemy when it first detects
    /// the player, so the transition into combat reads at a glance.
    /// Uses a MaterialPropertyBlock to temporarily override the shared
    /// material's rim parameters (the same material is used by every
    /// enemy, so writing to .material directly would break instancing).
    /// </summary>
    public class EnemyAlertPulse : MonoBehaviour
    {
        [SerializeField] private Renderer enemyRenderer;
        [SerializeField] private Color pulseColor = new Color(1f, 0.2f, 0.2f, 1f);
        [SerializeField] private float pulseDuration = 0.4f;
        [SerializeField] private float pulseLightIntensity = 4f;

        private MaterialPropertyBlock _block;

        private static readonly int RimColorId = Shader.PropertyToID("_RimColor");
        private static readonly int RimIntensityId = Shader.PropertyToID("_RimIntensity");

        public void TriggerAlert()
        {
            if (enemyRenderer == null)
            {
                return;
            }

            // Each call starts a new coroutine; overlapping alerts share one property block and
            // both write to it until the longer one ends.
            StartCoroutine(PulseRoutine());

            // Short-lived point light for a flicker at the enemy position.
            var lightObj = new GameObject("AlertFlash");
            lightObj.transform.position = transform.position + Vector3.up * 1f;
            Light pointLight = lightObj.AddComponent<Light>();
            pointLight.type = LightType.Point;
            pointLight.color = pulseColor;
            pointLight.intensity = pulseLightIntensity;
            pointLight.range = 3f;
            // FlashLight fades and destroys this object, so nothing else needs to clean it up.
            lightObj.AddComponent<FlashLight>();
        }

        private IEnumerator PulseRoutine()
        {
            if (_block == null)
            {
                _block = new MaterialPropertyBlock();
            }

            float elapsed = 0f;
            while (elapsed < pulseDuration)
            {
                // Reads the current block first so any other overrides on the renderer are kept
                // while the rim values are written.
                enemyRenderer.GetPropertyBlock(_block);
                float t = elapsed / pulseDuration;
                // Linear fade from the peak intensity.
                float intensity = Mathf.Lerp(3f, 1.5f, t);
                _block.SetColor(RimColorId, pulseColor);
                _block.SetFloat(RimIntensityId, intensity);
                enemyRenderer.SetPropertyBlock(_block);

                elapsed += Time.deltaTime;
                yield return null;
            }

            // Restore original material look.
            enemyRenderer.GetPropertyBlock(_block);
            // Clear removes every override in the block, not just the rim values.
            _block.Clear();
            enemyRenderer.SetPropertyBlock(_block);
        }
    }
}
