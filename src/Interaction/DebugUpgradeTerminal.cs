using UnityEngine;

namespace Interaction
{
	// Same behavior as PercentageUpgradeTerminal, plus a material swap to mark it as used.
	public class DebugUpgradeTerminal : PercentageUpgradeTerminal
	{
		[SerializeField]
		private Material usedMaterial;
		[SerializeField]
		private Renderer visualsRenderer;

		public override void Interact()
		{
			base.Interact();

			if (visualsRenderer != null)
			{
				// Assigning .material gives this renderer its own material instance; usedMaterial
				// is applied even when it is null.
				visualsRenderer.material = usedMaterial;
			}
		}
	}
}
