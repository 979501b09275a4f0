/*
 * Behavior graph condition that reports true once the Boss object's Health, looked up on it or its
 * children when the node starts, has fallen to or below a fraction of its maximum. Until OnStart
 * finds that Health, IsTrue returns false.
 */
using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Condition = Unity.Behavior.Condition;

// ReSharper disable once CheckNamespace

[Serializable, GeneratePropertyBag]
[Condition(name: "Can Transition to another phase", story: "[Boss] transitions to next phase on [HPProcentThreshold]", category: "Conditions", id: "afc604917fb4efab010363ab40ac1e02")]
public class CanTransitionToAnotherPhaseCondition : Condition
{
    [SerializeReference]
    public BlackboardVariable<GameObject> Boss;
    [SerializeReference] public BlackboardVariable<float> HPProcentThreshold;

    private Health _health;
    private float _healthThreshold;
    
    public override bool IsTrue()
    {
        if (_health == null)
        {
            return false;
        }
        
        // The threshold is a fraction, not a percentage: 30 of 100 health gives 0.3, which passes
        // a threshold of 0.5 but not 0.25.
        if (_health.CurrentHealth / _health.MaxHealth <= HPProcentThreshold)
        {
            return true;
        }

        return false;
    }

    public override void OnStart()
    {
        if (Boss.Value == null)
        {
            return;
        }

        _health = Boss.Value.GetComponentInChildren<Health>();

        if (_health == null)
        {
            return;
        }

        IsTrue();
    }

    public override void OnEnd()
    {
        
    }
}
