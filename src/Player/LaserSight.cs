/*
 * Draws an aiming line from the current weapon's origin along its forward axis. The line stops at
 * the first obstacle or at the weapon's range. Awake builds and styles its own LineRenderer.
 * LateUpdate shows or hides the line and sets its two endpoints each frame.
 */
using Player.Weapons;
using UnityEngine;

namespace Player
{
    [RequireComponent(typeof(PlayerEquipment))]
    public class LaserSight : MonoBehaviour
    {
        [SerializeField] private LayerMask obstacleLayers = Physics.DefaultRaycastLayers; // everything except Ignore Raycast
        [SerializeField] private float width = 0.03f;
        [SerializeField] private Color color = new Color(1f, 0.25f, 0.25f, 0.35f);

        private PlayerEquipment _equipment;
        private LineRenderer _line;

        private void Awake()
        {
            _equipment = GetComponent<PlayerEquipment>();

            // The renderer is created here, so the object needs none set up in advance.
            _line = gameObject.AddComponent<LineRenderer>();
            _line.positionCount = 2;
            _line.useWorldSpace = true;
            _line.startWidth = width;
            // The beam tapers to a fifth of its start width at the far end.
            _line.endWidth = width * 0.2f;
            _line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            _line.receiveShadows = false;
            _line.enabled = false;

            var mat = Resources.Load<Material>("Materials/Laser Sight");
            if (mat != null)
            {
                _line.material = mat;
            }
            else
            {
                Debug.LogWarning("[LaserSight] 'Materials/Laser Sight' not found in Resources.");
                // Without the Resources material, a plain sprite shader is used so the line still
                // renders.
                _line.material = new Material(Shader.Find("Sprites/Default"));
            }

            // The color stays constant along the line. Alpha holds at color.a up to 80% of the
            // length, then fades to zero at the tip.
            var g = new Gradient();
            g.SetKeys(
                new GradientColorKey[] { new GradientColorKey(color, 0f), new GradientColorKey(color, 1f) },
                new GradientAlphaKey[] { new GradientAlphaKey(color.a, 0f), new GradientAlphaKey(color.a, 0.8f), new GradientAlphaKey(0f, 1f) });
            _line.colorGradient = g;
        }

        private void LateUpdate()
        {
            // weapon is null outside the weapon modes
            PlayerWeapon weapon = _equipment.CurrentWeapon;
            // The line is hidden when there is no weapon or origin, or when the game is paused
            // (timeScale 0).
            bool visible = weapon != null && weapon.Origin != null && Time.timeScale > 0;

            // Enabled is set only when visibility actually changes.
            if (_line.enabled != visible) _line.enabled = visible;
            if (!visible) return;

            // Reading the origin in LateUpdate uses its position after this frame's Update calls.
            Vector3 origin = weapon.Origin.position;
            Vector3 direction = weapon.Origin.forward;
            float range = weapon.Range;

            // shorten the line to the first thing that would stop the shot
            if (Physics.Raycast(origin, direction, out RaycastHit hit, range,
                                obstacleLayers, QueryTriggerInteraction.Ignore))
                range = hit.distance;

            // Both points are in world space, as set in Awake.
            _line.SetPosition(0, origin);
            _line.SetPosition(1, origin + direction * range);
        }
    }
}
