/*
 * Spawns a coloured spill effect at the threshold position each time the sibling door raises
 * OnDoorOpened. The handler is attached in OnEnable and detached in OnDisable. Awake runs before
 * these and fetches the door.
 */
using UnityEngine;
using VFX;

namespace Doors
{
    [RequireComponent(typeof(DoorController))]
    public class DoorSpillVFX : MonoBehaviour
    {
        [SerializeField] private Color spillColor = new(0f, 0.9f, 1f);

        private DoorController _door;

        private void Awake() => _door = GetComponent<DoorController>();

        private void OnEnable() => _door.OnDoorOpened += HandleOpened;

        private void OnDisable() => _door.OnDoorOpened -= HandleOpened;

        private void HandleOpened(Vector3 position) => HitEffects.SpawnDoorSpill(position, spillColor);
    }
}
