using UnityEngine;
using UnityEngine.SceneManagement;

namespace VFX
{
    /// <summary>
    /// Applies the Space Skybox material to every scene and drifts its _Rotation over
    /// time, faster while the player is moving. Bootstraps itself unless a scene
    /// already carries its own copy.
    /// </summary>
    public class SkyboxDrift : MonoBehaviour
    {
        private static readonly int RotationId = Shader.PropertyToID("_Rotation");

        [Tooltip("Skybox material with a _Rotation property (e.g. Skybox/Panoramic).")]
        [SerializeField] private Material skyboxMaterial;
        [SerializeField] private float idleDegreesPerSecond = 0.3f;
        [SerializeField] private float movingDegreesPerSecond = 1.5f;
        [SerializeField] private float speedBlendSeconds = 1.2f;

        private PlayerController _player;
        private Material _runtimeSkybox;
        private float _rotation;
        private float _currentSpeed;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Bootstrap()
        {
            // Skip injection when a scene already carries its own copy.
            if (FindFirstObjectByType<SkyboxDrift>() != null)
            {
                return;
            }

            GameObject singleton = new GameObject("Skybox Drift");
            DontDestroyOnLoad(singleton);
            singleton.AddComponent<SkyboxDrift>();
        }

        private void OnEnable()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void OnDisable()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        private void Start()
        {
            // Runs after a freshly instantiated singleton has subscribed,
            // catching the initial scene's load event.
            Apply();
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            Apply();
        }

        private void Apply()
        {
            // First application: bank the material's authored rotation value
            // once, and never again - its inspector value stays stale after
            // play-mode changes, so re-reads would snap the drift backwards.
            if (_runtimeSkybox == null)
            {
                if (skyboxMaterial == null)
                {
                    // Falls back to the Resources asset when none is assigned in the Inspector.
                    skyboxMaterial = Resources.Load<Material>("Materials/Space Skybox");
                }
                if (skyboxMaterial == null)
                {
                    Debug.LogWarning("[SkyboxDrift] 'Materials/Space Skybox' not found.", this);
                    // Disabling stops Update and unsubscribes from scene loads, so the warning
                    // appears only once.
                    enabled = false;
                    return;
                }

                // Private copy so changes don't touch the project asset.
                _runtimeSkybox = new Material(skyboxMaterial);
                _rotation = _runtimeSkybox.GetFloat(RotationId);
            }
            // Reassigned on every scene load because a newly loaded scene brings its own skybox
            // setting.
            RenderSettings.skybox = _runtimeSkybox;

            // The player is looked up again per scene, since the previous one may have been
            // unloaded.
            GameObject playerObject = GameObject.FindWithTag("Player");
            _player = playerObject != null ? playerObject.GetComponent<PlayerController>() : null;
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            if (_runtimeSkybox != null)
            {
                // Frees the private material copy.
                Destroy(_runtimeSkybox);
            }
        }

        private void Update()
        {
            if (_runtimeSkybox == null)
            {
                return;
            }

            float targetSpeed = _player != null && _player.IsMoving
                ? movingDegreesPerSecond
                : idleDegreesPerSecond;

            // Frame-based smoothing: each frame closes deltaTime/speedBlendSeconds of the gap,
            // e.g. at 60 fps with 1.2 seconds about 1.4 percent per frame.
            float t = speedBlendSeconds > 0f ? Time.deltaTime / speedBlendSeconds : 1f;
            _currentSpeed = Mathf.Lerp(_currentSpeed, targetSpeed, Mathf.Clamp01(t));

            // Wrapped into 0 to 360 so the value stays small after long sessions.
            _rotation = Mathf.Repeat(_rotation + _currentSpeed * Time.deltaTime, 360f);
            _runtimeSkybox.SetFloat(RotationId, _rotation);
        }
    }
}
