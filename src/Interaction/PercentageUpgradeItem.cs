/*
 * Pickup that raises a percentage-based player stat, either scan speed or power-up duration,
 * chosen by type. Awake tints the renderers and optional light with the UpgradeColors color for
 * that type. OnPick is run by ItemBase.Interact: it builds a toast, applies the bonus through
 * PlayerManager, then shows the toast.
 */
using System;
using Player;
using UI;
using UI.Components;
using UnityEngine;

namespace Interaction
{
	public class PercentageUpgradeItem : ItemBase
	{
		[SerializeField]
		private PercentageUpgradeType type;
		/// <summary>
		/// A fraction from 0 to 1 shown with the percent format, so 0.05 reads as +5%.
		/// </summary>
		[SerializeField]
		[Range(0, 1)]
		private float bonusAmount = 0.05f;

		[Header("Visuals")]
		[Tooltip("Renderers tinted to the upgrade's accent color. If empty, every child renderer is tinted.")]
		[SerializeField]
		private Renderer[] accentRenderers;
		[Tooltip("Optional point light tinted to the upgrade's accent color.")]
		[SerializeField]
		private Light accentLight;

		private static readonly int BaseColorId = Shader.PropertyToID("_BaseColor");
		private static readonly int EmissionColorId = Shader.PropertyToID("_EmissionColor");

		private void Awake()
		{
			Color color = UpgradeColors.Get(type);

			MaterialPropertyBlock block = new MaterialPropertyBlock();
			block.SetColor(BaseColorId, color);
			block.SetColor(EmissionColorId, color * 0.7f);

			// An empty or unassigned array falls back to every renderer on this object and its
			// children.
			Renderer[] targets = accentRenderers is { Length: > 0 }
				? accentRenderers
				: GetComponentsInChildren<Renderer>();

			foreach (Renderer r in targets)
			{
				if (r != null)
				{
					r.SetPropertyBlock(block);
				}
			}

			if (accentLight != null)
			{
				accentLight.color = color;
			}
		}
		
		protected override void OnPick()
		{
			// An enum value outside the two cases throws here, before any bonus is applied.
			string text = type switch
			{
				PercentageUpgradeType.ScannerSpeed => $"+{bonusAmount:0%} Scan Speed",
				PercentageUpgradeType.PowerUp => $"+{bonusAmount:0%} Power-Up Duration",
				_ => throw new ArgumentOutOfRangeException()
			};

			switch (type)
			{
				case PercentageUpgradeType.ScannerSpeed:
					PlayerManager.AddScannerStrengthBonus(bonusAmount);
					break;
				case PercentageUpgradeType.PowerUp:
					PlayerManager.AddPowerUpBonus(bonusAmount);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			HUDController.ShowToast(text, ToastType.Success);
		}
	}
}
