/*
 * Key pickup that adds its key string to the player's key inventory when collected. It tints its
 * renderers and optional light with the color KeyColors returns for that key.
 */
using Doors;
using UnityEngine;

namespace Interaction
{
	public class KeyItem : ItemBase
	{
		[SerializeField]
		private string key;

		[Header("Visuals")]
		[Tooltip("Renderers tinted to the key's accent color. If empty, every child renderer is tinted (legacy behavior).")]
		[SerializeField]
		private Renderer[] accentRenderers;
		[Tooltip("Optional point light tinted to the key's accent color.")]
		[SerializeField]
		private Light accentLight;

		private static readonly int BaseColorId = Shader.PropertyToID("_BaseColor");
		private static readonly int EmissionColorId = Shader.PropertyToID("_EmissionColor");

		private void Awake()
		{
			Color color = KeyColors.Get(key);

			MaterialPropertyBlock block = new MaterialPropertyBlock();
			block.SetColor(BaseColorId, color);
			// Emission is the key color at 60% strength.
			block.SetColor(EmissionColorId, color * 0.6f);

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
			Player.PlayerManager.KeyInventory.AddKey(key);
		}
	}
}
