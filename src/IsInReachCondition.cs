using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Condition = Unity.Behavior.Condition;

// ReSharper disable once CheckNamespace

[Serializable, GeneratePropertyBag]
[Condition(
    "Is in reach",
    "",
    "[Agent] is in [ReachDistance] to attack [Player]",
    "Conditions",
    "a415fbeefec19e431f2e7c6096d4db66")]
public class IsInReachCondition : Condition
{
    [SerializeReference] public BlackboardVariable<GameObject> Agent;
    [SerializeReference] public BlackboardVariable<GameObject> Player;
    [SerializeReference] public BlackboardVariable<float> ReachDistance;

    public override bool IsTrue()
    {
        if (Player.Value == null || Agent.Value == null)
        {
            return false;
        }
        
        float distance = (Player.Value.transform.position - Agent.Value.transform.position).magnitude;

        
        // Inclusive: an offset of (3, 4, 0) has distance 5 and passes a ReachDistance of 5.
        if (distance <= ReachDistance)
            return true;
        
        return false;
    }
}
