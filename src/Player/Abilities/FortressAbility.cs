/*
 * Hold-to-use ability. UseAbility slows the player, adds weapon bonus damage, adds fortify
 * toughness to health and zooms the camera out. Deactivate undoes each of those before calling
 * base.Deactivate, and Start also hooks it to the release of the ability button.
 */
using Player;
using UI;
using UI.Components;
using UnityEngine;
using UnityEngine.Serialization;

namespace Player.Abilities
{
	public class FortressAbility : AbilityController
	{
		[SerializeField]
		private PlayerController playerController;
		[SerializeField]
		private Health playerHealth;
		[SerializeField]
		private DefaultWeapon weapon;

		[SerializeField]
		private float bonusDamagePercentage = 0.5f;
		[SerializeField]
		[Range(0f, 1f)]
		private float bonusToughness = 0.3f;
		[SerializeField]
		private float duration = 5f;
		[SerializeField]
		private float cooldown = 3f;
		[SerializeField]
		private float movementPenalty = 0.5f;
		[SerializeField]
		private float zoomOutAmount = 4f;
		[SerializeField]
		private float zoomSpeed = 5f;

		protected override void Start()
		{
			base.Start();

			//deactivate when the ability button is released
			InputManager.Instance.OnUseAbilityActionCanceled += Deactivate;
		}

		public override void UseAbility()
		{
			playerController.ApplyMovementPenalty(movementPenalty);
			weapon.AddBonusDamagePercentage(bonusDamagePercentage);
			playerHealth.AddFortify(bonusToughness);
			CameraManager.SetZoomOffset(zoomOutAmount, zoomSpeed);
		}

		public override void Deactivate()
		{
			//remove bonuses
			playerController.ResetMovementPenalty();
			weapon.RemoveBonusDamage();
			playerHealth.RemoveFortify();
			// Returns the zoom offset to zero at the same speed used to zoom out.
			CameraManager.SetZoomOffset(0f, zoomSpeed);

			base.Deactivate();
		}

		private void OnDestroy()
		{
			// Unhooks the release handler so the InputManager event stops calling Deactivate on a
			// destroyed ability.
			InputManager.Instance.OnUseAbilityActionCanceled -= Deactivate;
		}
	}
}
