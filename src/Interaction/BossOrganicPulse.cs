using UnityEngine;

namespace Interaction
{
	// Makes a stationary boss alive: the assigned bag/sphere parts gently swell and ease
	// back as if breathing, and the shield-core emissive drifts through a faint red
	// "sizzle" of dark noise. Purely cosmetic, no-ops when its fields are unassigned.
	public class BossOrganicPulse : MonoBehaviour
	{
		[Header("Breathing / bubbling")]
		[SerializeField]
		private Transform[] pulseParts;
		[SerializeField]
		private float breathAmount = 0.06f;
		[SerializeField]
		private float breathSpeed = 1.2f;

		[Header("Sizzling emissive")]
		[SerializeField]
		private Renderer[] sizzleRenderers;
		[SerializeField]
		private Color sizzleColor = new Color(0.85f, 0.07f, 0.11f);
		[SerializeField]
		private float sizzleBase = 1.2f;
		[SerializeField]
		private float sizzleAmount = 0.55f;
		[SerializeField]
		private float sizzleSpeed = 6f;

		private static readonly int EmissionColorId = Shader.PropertyToID("_EmissionColor");

		/// <summary>
		/// Parallel to pulseParts by index, so parts must not be added or reordered after Awake.
		/// </summary>
		private Vector3[] baseScales;
		private float[] phases;
		private MaterialPropertyBlock block;

		private void Awake()
		{
			if (pulseParts != null)
			{
				baseScales = new Vector3[pulseParts.Length];
				phases = new float[pulseParts.Length];
				for (int i = 0; i < pulseParts.Length; i++)
				{
					if (pulseParts[i] != null)
					{
						baseScales[i] = pulseParts[i].localScale;
					}

					// Stagger each part so they don't all pulse in lockstep.
					phases[i] = i * 1.7f;
				}
			}

			block = new MaterialPropertyBlock();
		}

		private void Update()
		{
			float t = Time.time;

			if (pulseParts != null)
			{
				for (int i = 0; i < pulseParts.Length; i++)
				{
					if (pulseParts[i] == null)
						continue;

					// With breathAmount 0.06 the scale swings between 0.94 and 1.06 of the rest
					// scale, so parts never drift from their authored size.
					float scale = 1f + Mathf.Sin(t * breathSpeed + phases[i]) * breathAmount;
					pulseParts[i].localScale = baseScales[i] * scale;
				}
			}

			if (sizzleRenderers == null || sizzleRenderers.Length == 0)
				return;

			// Dark noise around sizzleBase; vibrant red whenever it spikes, and goes out
			// into a faint blackish red in its dips.
			float noise = Mathf.PerlinNoise(t * sizzleSpeed, 0.3f);
			// Perlin noise lies roughly in 0..1, remapped to -1..1; with base 1.2 and amount 0.55
			// the emission ranges about 0.65 to 1.75.
			float emission = sizzleBase + (noise - 0.5f) * 2f * sizzleAmount;
			// Clamped at zero so a large sizzleAmount cannot produce a negative emission color.
			block.SetColor(EmissionColorId, sizzleColor * Mathf.Max(0f, emission));

			foreach (Renderer r in sizzleRenderers)
			{
				if (r != null)
				{
					// A property block changes emission per renderer without creating material
					// instances.
					r.SetPropertyBlock(block);
				}
			}
		}
	}
}
