/*
 * Singleton bridge from Input System actions to game code. The interact action forwards to
 * InteractionSubscriptionManager.Interact, and the use-ability action's performed and canceled
 * phases are re-raised as C# events on the instance. Start subscribes and derives a display label
 * for the interact binding, and OnDestroy unsubscribes. Static methods enable or disable the
 * Player action map, found through the interact action's asset, and record that in
 * PlayerInputEnabled.
 */
using System;
using Abstractions;
using Interaction;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Class <c>InputManager</c> handles player inputs through the new Unity Input System. 
/// </summary>
public class InputManager : Singleton<InputManager>
{
    [SerializeField]
    private InputActionReference interactAction;

    [SerializeField]
    private InputActionReference useAbilityActionReference;

    /// <summary>
    /// Changes only through EnablePlayerInput and DisablePlayerInput, so it does not reflect the
    /// map being toggled elsewhere.
    /// </summary>
    public static bool PlayerInputEnabled { get; private set; } = false;

    /// <summary>
    /// Short uppercase label for the first listed interact binding, e.g. "E" or "BTN_SOUTH".
    /// Defaults to "E" until Start runs; HUD reads this for display only.
    /// </summary>
    public static string InteractBindingDisplay { get; private set; } = "E";
    public event Action OnUseAbilityActionPerformed;
    public event Action OnUseAbilityActionCanceled;

    void Start()
    {
        if (interactAction != null)
        {
            interactAction.action.performed += InteractActionPerformed;
            var binding = interactAction.action.GetBindingDisplayString();
            
            if (!string.IsNullOrEmpty(binding))
            {
                // Bindings are separated by '|', so a display string of "e | Space" gives "E".
                var firstBinding = binding.Split('|')[0].Trim();
                InteractBindingDisplay = firstBinding.ToUpperInvariant();
            }
        }
        
        // Without an ability reference, the interact subscription above still stands and only the
        // ability events stay silent.
        if (useAbilityActionReference == null)
        {
            return;
        }

        useAbilityActionReference.action.performed += OnActionPerformed;
        useAbilityActionReference.action.canceled += OnActionCanceled;
    }

    private void OnDestroy()
    {
        if (interactAction != null)
        {
            interactAction.action.performed -= InteractActionPerformed;
        }
        if (useAbilityActionReference == null) return;
        useAbilityActionReference.action.performed -= OnActionPerformed;
        useAbilityActionReference.action.canceled -= OnActionCanceled;
    }

    public static void EnablePlayerInput()
    {
        PlayerInputEnabled = true;
        // Needs an existing Instance with interactAction assigned; if no map named "Player"
        // exists, the call is skipped.
        Instance.interactAction.asset.FindActionMap("Player")?.Enable();    
    }
    
    public static void DisablePlayerInput()
    {
        PlayerInputEnabled = false;
        Instance.interactAction.asset.FindActionMap("Player")?.Disable();
    }
    

    private static void InteractActionPerformed(InputAction.CallbackContext obj)
    {
        InteractionSubscriptionManager.Interact();
    }

    /// <summary>
    /// These static handlers reach subscribers through Instance, so they raise the events on
    /// whichever instance is current.
    /// </summary>
    private static void OnActionPerformed(InputAction.CallbackContext obj)
    {
        Instance.OnUseAbilityActionPerformed?.Invoke();
    }

    private static void OnActionCanceled(InputAction.CallbackContext obj)
    {
        Instance.OnUseAbilityActionCanceled?.Invoke();
    }
}
