using UI;

namespace Interaction
{
	// Interaction on the boss's core: interacting once triggers the victory.
	public class ShieldCoreInteractable : Interactable
	{
		private bool _activated;

		public override void Interact()
		{
			if (_activated)
				return;

			// Set first so later interactions do nothing, even when no HUD exists and no victory
			// is shown.
			_activated = true;

			HUDController.Instance?.TriggerVictory();
		}
	}
}
