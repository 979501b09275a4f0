/*
 * Fades a DecalProjector's fadeFactor linearly from its value at Awake down to zero over lifetime
 * seconds of scaled time, then destroys the object.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace VFX
{
    [RequireComponent(typeof(DecalProjector))]
    public class DecalFader : MonoBehaviour
    {
        [SerializeField] private float lifetime = 0.3f;

        private DecalProjector _projector;
        private float _spawnTime;
        private float _startFade;

        private void Awake()
        {
            _projector = GetComponent<DecalProjector>();
            _spawnTime = Time.time;
            _startFade = _projector.fadeFactor;
        }

        private void Update()
        {
            // Example: lifetime 0.3 and 0.15 s after spawn gives progress 0.5, so the fade is half
            // its starting value.
            float progress = (Time.time - _spawnTime) / lifetime;
            if (progress >= 1f)
            {
                Destroy(gameObject);
                return;
            }
            _projector.fadeFactor = _startFade * (1f - progress);
        }
    }
}
