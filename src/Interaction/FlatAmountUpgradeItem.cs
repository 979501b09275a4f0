/*
 * Pickup that raises one flat player stat, chosen by type, when collected, and is tinted to that
 * type's color. Awake gets the color from UpgradeColors and applies it through one
 * MaterialPropertyBlock to the chosen renderers and the optional light. OnPick is called by
 * ItemBase.Interact before the object is destroyed: it builds the toast text, applies the bonus
 * through PlayerManager, then shows the toast.
 */
using Player;
using UI;
using UI.Components;
using UnityEngine;
using UnityEngine.Serialization;

namespace Interaction
{
	public class FlatAmountUpgradeItem : ItemBase
	{
		[SerializeField]
		private FlatUpgradeType type;
		[SerializeField]
		private float bonusAmount = 50f;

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
			// Emission is the base color at 70% strength, e.g. (1, 0.5, 0) becomes (0.7, 0.35, 0).
			block.SetColor(EmissionColorId, color * 0.7f);

			// An unassigned or empty array falls back to every renderer on this object and its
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
			// The text is built before the stat changes, so an enum value outside the three cases
			// throws here and neither the bonus nor the toast happens.
			string text = type switch
			{
				FlatUpgradeType.MaxArmor => $"+{bonusAmount:0} Max Armor",
				FlatUpgradeType.MaxHealth => $"+{bonusAmount:0} Max Health",
				FlatUpgradeType.ScannerRange => $"+{bonusAmount:0%} Scanner Range",
				_ => throw new System.ArgumentOutOfRangeException()
			};

			switch (type)
			{
				case FlatUpgradeType.MaxArmor:
					PlayerManager.AddMaxArmor(bonusAmount);
					break;
				case FlatUpgradeType.MaxHealth:
					PlayerManager.AddMaxHealth(bonusAmount);
					break;
				case FlatUpgradeType.ScannerRange:
					PlayerManager.AddScannerDistanceBonus(bonusAmount);
					break;
				default:
					throw new System.ArgumentOutOfRangeException();
			}

			HUDController.ShowToast(text, ToastType.Success);
		}
	}
}
