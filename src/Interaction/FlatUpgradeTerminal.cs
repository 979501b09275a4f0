/*
 * One-shot terminal that, on interaction, adds flatAmount to the player's max health, max armor or
 * scanner range, chosen by type, then ignores later interactions.
 */
using System;
using Player;
using UnityEngine;

namespace Interaction
{
	public class FlatUpgradeTerminal : Interactable
	{
		[SerializeField]
		private FlatUpgradeType type;
		[SerializeField]
		private float flatAmount = 10f;
		[SerializeField]
		private bool isUsed;

		public override void Interact()
		{
			if (isUsed)
				return;

			switch (type)
			{
				case FlatUpgradeType.MaxHealth:
					PlayerManager.AddMaxHealth(flatAmount);
					break;
				case FlatUpgradeType.MaxArmor:
					PlayerManager.AddMaxArmor(flatAmount);
					break;
				case FlatUpgradeType.ScannerRange:
					PlayerManager.AddScannerDistanceBonus(flatAmount);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			// Set only after the switch, so an unknown type throws before this and leaves the
			// terminal usable.
			isUsed = true;
		}
	}
}
