/*
 * Base for anything the player can trigger; interaction is allowed unless a subclass overrides
 * CanInteract.
 */
using UnityEngine;

namespace Interaction
{
	public abstract class Interactable : MonoBehaviour
	{
		public abstract void Interact();

		public virtual bool CanInteract => true;
	}
}
