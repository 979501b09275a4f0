/*
 * Collectible interactable: Interact runs the subclass's OnPick, removes the item from the
 * subscription set and destroys its GameObject.
 */
using JetBrains.Annotations;

namespace Interaction
{
	public abstract class ItemBase : Interactable
	{
		public void MakeItemPickable()
		{
			InteractionSubscriptionManager.Subscribe(this);
		}

		public void MakeItemUnpickable()
		{
			InteractionSubscriptionManager.UnSubscribe(this);
		}

		protected abstract void OnPick();

		[UsedImplicitly]
		public override void Interact()
		{
			OnPick();
			InteractionSubscriptionManager.UnSubscribe(this);
			Destroy(gameObject);
		}
	}
}
