using UnityEngine;

namespace Interaction
{
	// Put this component on a child GameObject that has its own collider (e.g. a door's
	// InteractionCollider) and assign an Interactable. When the player is near that
	// collider, the reference resolves to the assigned Interactable — "approach an object,
	// even a child of a parent interactable, and you can still interact". Leave the field
	// empty on colliders that already hold the Interactable component itself.
	[RequireComponent(typeof(Collider))]
	public class ColliderInteractableReference : MonoBehaviour
	{
		[SerializeField]
		private Interactable interactable;

		/// <summary>
		/// Null when the field is left empty; the interaction scan then skips this collider.
		/// </summary>
		public Interactable Interactable => interactable;
	}
}
