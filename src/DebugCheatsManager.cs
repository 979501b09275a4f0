/*
 * Debug cheat bound to an input action. When the action is performed, it teleports the player to a
 * target point and applies preset max armor, max health, scanner and power-up bonuses through
 * PlayerManager.
 */
using Abstractions;
using Player;
using UnityEngine;
using UnityEngine.InputSystem;

public class DebugCheatsManager : Singleton<DebugCheatsManager>
{
    [SerializeField] private float _maxHealth = 200f;
    [SerializeField] private float _maxArmor = 200f;
    [SerializeField] private float _scannerStrengthBonus = 2.0f;
    [SerializeField] private float _scannerDistanceBonus = 15f;
    [SerializeField] private float _powerUpBonus = 2.0f;
    [SerializeField] private InputActionReference _bossTeleportAction;
    [SerializeField] private Transform playerTransform;
    [SerializeField] private Transform targetPointTransform;
    void Start()
    {
        // Subscribed on Start and removed on destroy, since the action outlives this manager.
        _bossTeleportAction.action.performed += ActionOnPerformed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _bossTeleportAction.action.performed -= ActionOnPerformed;
    }

    private void ActionOnPerformed(InputAction.CallbackContext obj)
    {
        // The teleport and stat boosts happen only when the player object has a
        // CharacterController; otherwise the input does nothing.
        if (playerTransform.gameObject.TryGetComponent(out CharacterController characterController))
        {
            // An enabled CharacterController overrides direct transform moves, so it is switched
            // off around the position write and turned back on afterwards.
            characterController.enabled = false;
            
            playerTransform.position = targetPointTransform.position;
            
            characterController.enabled = true;
            
            PlayerManager.SetMaxArmor(_maxArmor);
            PlayerManager.SetMaxHealth(_maxHealth);
            PlayerManager.SetScannerDistanceBonus(_scannerDistanceBonus);
            PlayerManager.SetPowerUpBonus(_powerUpBonus);
            PlayerManager.SetScannerStrengthBonus(_scannerStrengthBonus);
        }
    }
}
