/*
 * Slides two door leaves apart along one axis and back again, in response to OpenDoor and
 * CloseDoor from the DoorController base. Awake takes each leaf's starting local position as its
 * closed position and derives the open positions from it. Update then moves both leaves toward
 * their current targets by speed times frame time until the left leaf arrives. The two flags
 * choose which way Update moves, and each open or close call sets one flag and clears the other,
 * so a door can reverse partway through its travel.
 */
using UnityEngine;

namespace Doors
{
    /// <summary>
    ///     A door controller for doors that consist of two pieces that open and close by sliding.
    /// </summary>
    public class TwoPieceDoors : DoorController
    {
        [SerializeField]
        private Transform leftDoorTransform;

        [SerializeField]
        private Transform rightDoorTransform;

        [SerializeField]
        private float maxDoorOpeningDistance = 1.0f;

        [SerializeField]
        private float doorOpeningSpeed = 1.0f;

        [SerializeField]
        private Vector3 slideAxis = Vector3.forward;

        [SerializeField]
        private AudioSource doorOpenPlayer;

        [SerializeField]
        private AudioSource doorClosePlayer;

        private Vector3 _leftClosedPos;

        private Vector3 _rightClosedPos;

        private Vector3 _leftOpenPos;

        private Vector3 _rightOpenPos;

        private bool _isOpening;
        private bool _isClosing;

        protected override void Awake()
        {
            base.Awake();

            // Whatever local positions the leaves have when Awake runs become the closed targets,
            // so they should be shut at that point.
            _leftClosedPos  = leftDoorTransform.localPosition;
            _rightClosedPos = rightDoorTransform.localPosition;

            // Normalizing makes the travel exactly maxDoorOpeningDistance whatever the axis
            // length: an axis of (0,0,2) with distance 1.5 gives a delta of (0,0,1.5).
            Vector3 delta = slideAxis.normalized * maxDoorOpeningDistance;

            _leftOpenPos  = _leftClosedPos + delta;
            _rightOpenPos = _rightClosedPos - delta; // Opposite direction for the right door
        }

        private void Update()
        {
            if (_isOpening)
            {
                leftDoorTransform.localPosition =
                    Vector3.MoveTowards(leftDoorTransform.localPosition, _leftOpenPos,
                        doorOpeningSpeed * Time.deltaTime);

                rightDoorTransform.localPosition =
                    Vector3.MoveTowards(rightDoorTransform.localPosition, _rightOpenPos,
                        doorOpeningSpeed * Time.deltaTime);

                // Only the left leaf is checked because the right leaf covers the same distance at
                // the same speed, so both arrive on the same frame.
                if (Vector3.Distance(leftDoorTransform.localPosition, _leftOpenPos) < 0.001f)
                {
                    _isOpening = false;
                }
            }
            else if (_isClosing)
            {
                leftDoorTransform.localPosition =
                    Vector3.MoveTowards(leftDoorTransform.localPosition, _leftClosedPos,
                        doorOpeningSpeed * Time.deltaTime);

                rightDoorTransform.localPosition =
                    Vector3.MoveTowards(rightDoorTransform.localPosition, _rightClosedPos,
                        doorOpeningSpeed * Time.deltaTime);

                if (Vector3.Distance(leftDoorTransform.localPosition, _leftClosedPos) < 0.001f)
                {
                    _isClosing = false;
                }
            }
        }

        protected override void OpenDoor()
        {
            doorOpenPlayer.Play();
            _isOpening = true;
            _isClosing = false;
            RaiseOpened(transform.position);
        }

        protected override void CloseDoor()
        {
            // The close sound is skipped while IsCombatLocked holds, but the leaves still slide
            // shut.
            if (!IsCombatLocked)
            {
                doorClosePlayer.Play();
            }

            _isClosing = true;
            _isOpening = false;
        }
    }
}
