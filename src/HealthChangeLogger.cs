/*
 * Logs the sibling Health's armor and health to the console after every change while
 * showHealthDebugLogs is on. It subscribes in Start and unsubscribes in OnDestroy.
 */
using System;
using UnityEngine;

public class HealthChangeLogger : MonoBehaviour
{

    [SerializeField] private bool showHealthDebugLogs = true;
    
    private Health _health;
    
    
    void Start()
    {
        if (!showHealthDebugLogs)
        {
            // Switches off only this logger; the Health and the rest of the GameObject go on.
            enabled = false;
            return;
        }
        
        _health = GetComponent<Health>();

        // A missing Health deactivates the whole GameObject, not just this logger, after logging
        // the object's name.
        if (_health == null)
        {
            Debug.Log($"Game Object {gameObject.name} does not have a Health Component");
            gameObject.SetActive(false);
            return;
        }
        
        _health.OnHealthChanged += OnHealthChange;
    }

    private void OnHealthChange(HealthChangedArgs args)
    {
        // Clearing the flag at runtime silences logging while the subscription stays in place.
        if (!showHealthDebugLogs)
        {
            return;
        }
        
        Debug.Log($"[\"{name}\" armor]: {args.CurrentArmor}/{args.MaxArmor}");
        Debug.Log($"[\"{name}\" health]: {args.CurrentHealth}/{args.MaxHealth}");
    }

    private void OnDestroy()
    {
        if (_health != null)
        {
            _health.OnHealthChanged -= OnHealthChange;
        }
    }
}
