/*
 * One-shot terminal that applies a percentage bonus of the chosen type through PlayerManager, then
 * marks itself used so later interactions do nothing.
 */
using System;
using Player;
using UnityEngine;

namespace Interaction
{
	public class PercentageUpgradeTerminal : Interactable
	{
		[SerializeField]
		private PercentageUpgradeType type;
		[SerializeField]
		[Range(0f, 1f)]
		private float percentageBonus = 0.05f;
		/// <summary>
		/// Serialized, so a terminal can be placed already used.
		/// </summary>
		[SerializeField]
		private bool isUsed;

		public override void Interact()
		{
			if (isUsed)
				return;

			switch (type)
			{
				case PercentageUpgradeType.ScannerSpeed:
					PlayerManager.AddScannerStrengthBonus(percentageBonus);
					break;
				case PercentageUpgradeType.PowerUp:
					PlayerManager.AddPowerUpBonus(percentageBonus);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			isUsed = true;
		}
	}
}
