using UnityEngine;

namespace Interaction
{
	// Gently pulses a renderer's emission so a placeholder blob reads as alive.
	// Affects only emission, never any collider or NavMesh.
	public class EmissivePulse : MonoBehaviour
	{
		[SerializeField]
		private Renderer[] targets;
		[SerializeField]
		private Color emissionColor = new Color(1f, 0.2f, 0.5f);
		[SerializeField]
		private float baseIntensity = 0.26f;
		[SerializeField]
		private float pulseAmount = 0.08f;
		[SerializeField]
		private float pulseSpeed = 1.1f;

		private static readonly int EmissionColorId = Shader.PropertyToID("_EmissionColor");

		private MaterialPropertyBlock block;
		private float phase;

		private void Awake()
		{
			block = new MaterialPropertyBlock();

			if (targets == null || targets.Length == 0)
			{
				// Empty targets fall back to every child renderer, found once here; renderers
				// added later are not pulsed.
				targets = GetComponentsInChildren<Renderer>();
			}

			// Per-instance phase so multiple instances don't pulse in lockstep.
			Vector3 p = transform.position;
			// Phase comes from world position, so two instances at the same x + z still pulse
			// together.
			phase = p.x + p.z;
		}

		private void Update()
		{
			// Example: base 0.26 and amount 0.08 give intensity between 0.18 and 0.34.
			float intensity = baseIntensity + Mathf.Sin((Time.time + phase) * pulseSpeed) * pulseAmount;
			block.SetColor(EmissionColorId, emissionColor * Mathf.Max(0f, intensity));

			foreach (Renderer r in targets)
			{
				if (r != null)
				{
					r.SetPropertyBlock(block);
				}
			}
		}
	}
}
