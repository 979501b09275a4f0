/*
 * Spins the target around its local Y axis at spinSpeed degrees per second and bobs its local
 * height around the value recorded in Awake.
 */
using UnityEngine;

namespace Interaction
{
	public class PickupSpin : MonoBehaviour
	{
		[SerializeField]
		private Transform target;
		[SerializeField]
		private float spinSpeed = 50f;
		[SerializeField]
		private float bobAmplitude = 0.12f;
		[SerializeField]
		private float bobSpeed = 1.5f;

		private Vector3 basePosition;
		private float phaseOffset;

		private void Awake()
		{
			if (target == null)
			{
				target = transform;
			}

			basePosition = target.localPosition;

			// Per-instance phase so multiple pickups don't bob in lockstep.
			Vector3 p = target.position;
			phaseOffset = p.x + p.z;
		}

		private void Update()
		{
			target.Rotate(0f, spinSpeed * Time.deltaTime, 0f, Space.Self);

			// Only Y is rewritten each frame; with amplitude 0.12 the height moves between base
			// minus 0.12 and base plus 0.12.
			float bob = Mathf.Sin((Time.time + phaseOffset) * bobSpeed) * bobAmplitude;
			Vector3 pos = target.localPosition;
			pos.y = basePosition.y + bob;
			target.localPosition = pos;
		}
	}
}
