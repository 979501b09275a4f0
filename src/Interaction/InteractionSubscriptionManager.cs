/*
 * Each frame, picks the one interactable nearest the player and raises OnNearestChanged when that
 * choice differs from the previous frame. Candidates come from colliders on interactableLayers
 * within 5 units, measured to each collider's closest point, and from the subscribed inventory,
 * measured to each item's transform position. Both sources share one running minimum. Interact
 * forwards to the current nearest and reports false when there is none.
 */
using System;
using System.Collections.Generic;
using Abstractions;
using Player;
using UnityEngine;

namespace Interaction
{
	public class InteractionSubscriptionManager : Singleton<InteractionSubscriptionManager>
	{
		private readonly HashSet<Interactable> inventory = new();
		[SerializeField]
		private LayerMask interactableLayers;
		/// <summary>
		/// Fixed buffer of 16, so overlap hits beyond that are dropped by OverlapSphereNonAlloc.
		/// </summary>
		private Collider[] colliders = new Collider[16];
		private Interactable nearest;
		private Interactable lastNearest;

		protected static IReadOnlyCollection<Interactable> Inventory => Instance.inventory;
		public static Interactable Nearest => Instance ? Instance.nearest : null;

		public static event Action<Interactable> OnNearestChanged;

		public static void Subscribe(Interactable subscribedObject)
		{
			Instance.inventory.Add(subscribedObject);
		}

		public static void UnSubscribe(Interactable subscribedObject)
		{
			Instance.inventory.Remove(subscribedObject);
		}

		public static bool Interact()
		{
			if (!Instance.nearest)
				return false;

			Instance.nearest.Interact();
			return true;
		}

		private void Update()
		{
			Array.Clear(colliders, 0, colliders.Length);

			Vector3 playerCenter = PlayerManager.PlayerTransform.position;
			int hitCount = Physics.OverlapSphereNonAlloc(playerCenter, 5f, colliders, interactableLayers);
			nearest = null;
			float closestSqr = float.MaxValue;

			for (int i = 0; i < hitCount; i++)
			{
				Interactable interactable = null;
				// A collider without its own Interactable can still resolve to one through a
				// ColliderInteractableReference.
				if (colliders[i].TryGetComponent<Interactable>(out var found))
				{
					interactable = found;
				}
				else if (colliders[i].TryGetComponent<ColliderInteractableReference>(out var reference))
				{
					interactable = reference.Interactable;
				}

				if (interactable == null || !interactable.CanInteract)
					continue;

				float distSqr = Vector3.SqrMagnitude(colliders[i].ClosestPoint(playerCenter) - playerCenter);
				if (distSqr >= closestSqr)
					continue;

				closestSqr = distSqr;
				nearest = interactable;
			}

			// Destroyed or no longer interactable items are collected here and removed after the
			// loop, because a HashSet cannot be changed while it is enumerated.
			var toRemove = new List<Interactable>();
			foreach (Interactable item in inventory)
			{
				if (item == null)
				{
					toRemove.Add(item);
					continue;
				}

				if (!item.CanInteract)
				{
					toRemove.Add(item);
					continue;
				}

				float distSqr = Vector3.SqrMagnitude(item.transform.position - playerCenter);
				if (distSqr >= closestSqr)
					continue;

				closestSqr = distSqr;
				nearest = item;
			}

			foreach (Interactable item in toRemove)
			{
				// Destroyed items compare equal to null under Unity's rules, and are removed too.
				if (item == null || !item.CanInteract)
				{
					inventory.Remove(item);
				}
			}

			// Fires only on a change, including a change to null when nothing is in reach.
			if (nearest == lastNearest)
				return;

			lastNearest = nearest;
			OnNearestChanged?.Invoke(nearest);
		}
	}
}
