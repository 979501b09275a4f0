/*
 * Pickup that raises both scanner range and scan strength at once, tinted with the ScannerSpeed
 * upgrade color. OnPick is run by ItemBase.Interact: it adds both bonuses through PlayerManager
 * and shows one toast.
 */
using Player;
using UI;
using UI.Components;
using UnityEngine;

namespace Interaction
{
	public class ScannerUpgradeItem : ItemBase
	{
		/// <summary>
		/// Shown with the percent format, so the defaults 0.1 and 0.2 read as +10% range and +20%
		/// scan speed.
		/// </summary>
		[SerializeField]
		private float rangeBonus = 0.1f;
		[SerializeField]
		private float strengthBonus = 0.2f;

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
			Color color = UpgradeColors.Get(Player.PercentageUpgradeType.ScannerSpeed);

			MaterialPropertyBlock block = new MaterialPropertyBlock();
			block.SetColor(BaseColorId, color);
			// Emission is the accent color at 70% strength.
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
			PlayerManager.AddScannerDistanceBonus(rangeBonus);
			PlayerManager.AddScannerStrengthBonus(strengthBonus);

			UI.HUDController.ShowToast(
				$"Scanner upgraded: +{rangeBonus:0%} range, +{strengthBonus:0%} scan speed",
				ToastType.Success);
		}
	}
}
