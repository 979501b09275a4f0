/*
 * Passes enter and exit events from an assigned TriggerRelay on to items. A collider with an
 * ItemBase is made pickable when it enters and unpickable when it leaves. Listeners are added in
 * Start and removed in OnDestroy. With no relay assigned, nothing is hooked up.
 */
using Interaction;
using UnityEngine;

namespace Player
{
    public class ItemPickupController : MonoBehaviour
    {
        [SerializeField] TriggerRelay detectionTrigger;

        private void Start()
        {
            if (detectionTrigger == null) return;
            detectionTrigger.onTriggerEnter.AddListener(OnTriggerEnter);
            detectionTrigger.onTriggerExit.AddListener(OnTriggerExit);
        }

        private void OnDestroy()
        {
            if (detectionTrigger == null) return;
            detectionTrigger.onTriggerEnter.RemoveListener(OnTriggerEnter);
            detectionTrigger.onTriggerExit.RemoveListener(OnTriggerExit);
        }

        void OnTriggerEnter(Collider other)
        {
            // TryGetComponent checks only the collider's own GameObject, not its parents or
            // children.
            if (other.TryGetComponent<ItemBase>(out var item))
                item.MakeItemPickable();
        }

        void OnTriggerExit(Collider other)
        {
            if (other.TryGetComponent<ItemBase>(out var entity))
                entity.MakeItemUnpickable();
        }
    }
}
