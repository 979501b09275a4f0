/*
 * Door that slides its panel straight up by a set distance to open and back down to close.
 * OpenDoor and CloseDoor only set direction flags. Update moves the panel each frame toward the
 * chosen end and clears the flag on arrival. Movement starts from the current position, so a
 * reversal mid-slide turns back smoothly.
 */
using UnityEngine;

namespace Doors
{
    public class TopSlidingDoorController : DoorController
    {
        [SerializeField] private Transform doorTransform;
        [SerializeField] private float maxDoorOpeningDistance = 2.5f;
        [SerializeField] private float doorOpeningSpeed = 1f;
        
        private Vector3 _closedPos;
        private Vector3 _openPos;
        private bool _isOpening;
        private bool _isClosing;
        
        protected override void Awake()
        {
            // Base setup runs first. The closed position is whatever local position the panel has
            // at startup.
            base.Awake();
            _closedPos = doorTransform.localPosition;
            _openPos = _closedPos + new Vector3(0f, maxDoorOpeningDistance, 0f);
        }
        
        private void Update()
        {
            if (_isOpening)
            {
                // Speed is in units per second: the default 2.5 units at 1 per second takes 2.5
                // seconds for a full slide.
                doorTransform.localPosition = Vector3.MoveTowards(
                    doorTransform.localPosition, _openPos, doorOpeningSpeed * Time.deltaTime);
                
                if (Vector3.Distance(doorTransform.localPosition, _openPos) < 0.001f)
                    _isOpening = false;
            }
            
            else if (_isClosing)
            {
                doorTransform.localPosition = Vector3.MoveTowards(
                    doorTransform.localPosition, _closedPos, doorOpeningSpeed * Time.deltaTime);

                if (Vector3.Distance(doorTransform.localPosition, _closedPos) < 0.001f)
                    _isClosing = false;
            }
        }
        
        protected override void OpenDoor()
        {
            _isOpening = true;
            _isClosing = false;
            // Transform origin, not doorTransform: the panel lifts away from the wall, so its own
            // position would put the effect inside the doorway instead of at it.
            RaiseOpened(transform.position);
        }
        
        protected override void CloseDoor()
        {
            _isClosing = true;
            _isOpening = false;
        }
    }
}
