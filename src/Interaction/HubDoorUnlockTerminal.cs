using Doors;
using UnityEngine;

namespace Interaction
{
	// Non-consuming door unlock for the hub: interacting once unlocks the assigned door
	// via UnlockDoor and lights the terminal's emissive; it shows no emissive until then.
	// Each terminal points at its own DoorController.
	[RequireComponent(typeof(Collider))]
	public class HubDoorUnlockTerminal : Interactable
	{
		[Header("Target Door")]
		[SerializeField]
		private DoorController targetDoor;

		[Header("Visuals")]
		[Tooltip("Renderers whose emissive color tracks the unlocked state.")]
		[SerializeField]
		private Renderer[] emissiveRenderers;
		[SerializeField]
		private Color offEmissiveColor = Color.black;
		[SerializeField]
		private Color onEmissiveColor = new Color(0.35f, 0.56f, 0.89f); // #598DE4
		[SerializeField]
		private float onEmissionIntensity = 4f;

		private static readonly int EmissionColorId = Shader.PropertyToID("_EmissionColor");

		private bool _isUnlocked;
		private MaterialPropertyBlock _block;

		/// <summary>
		/// Drops out of the nearest-interactable search once unlocked or when no door is assigned.
		/// </summary>
		public override bool CanInteract => !_isUnlocked && targetDoor != null;

		private void Awake()
		{
			_block = new MaterialPropertyBlock();
			// Starts dark at zero intensity, whatever offEmissiveColor is set to.
			ApplyEmissive(offEmissiveColor, 0f);
		}

		public override void Interact()
		{
			if (_isUnlocked || targetDoor == null)
				return;

			// Set before UnlockDoor so the terminal counts as spent even if that call reenters
			// Interact.
			_isUnlocked = true;
			targetDoor.UnlockDoor();

			// The lit color is offEmissiveColor's counterpart scaled by intensity; with 4 the blue
			// exceeds 1 and can drive HDR bloom.
			ApplyEmissive(onEmissiveColor, onEmissionIntensity);
		}

		private void ApplyEmissive(Color color, float intensity)
		{
			// With no renderers the terminal still works; only the visual feedback is skipped.
			if (emissiveRenderers == null || emissiveRenderers.Length == 0)
				return;

			_block.SetColor(EmissionColorId, color * intensity);

			foreach (Renderer r in emissiveRenderers)
			{
				if (r != null)
				{
					r.SetPropertyBlock(_block);
				}
			}
		}
	}
}
