/*
 * Behavior graph condition that is true when the blackboard CurrentDistance is strictly below
 * Distance. It does not measure anything itself, so CurrentDistance must be written by other
 * nodes.
 */
using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Condition = Unity.Behavior.Condition;

// ReSharper disable once CheckNamespace

[Serializable, GeneratePropertyBag]
[Condition(name: "Is In Distance", story: "[Agent] [currentDistance] is smaller than [distance]", category: "Conditions", id: "8d7b5a6ce441500cbb94a6a58f145187")]
public class IsInDistanceCondition : Condition
{
    [SerializeReference] public BlackboardVariable<GameObject> Agent;
    [SerializeReference] public BlackboardVariable<float> Distance;
    [SerializeReference] public BlackboardVariable<float> CurrentDistance;

    public override bool IsTrue()
    {
        // The comparison is strict: 5 against 5 is false.
        if (CurrentDistance < Distance)
            return true;
        else
            return false;
    }

    public override void OnStart()
    {
        IsTrue();
    }

    public override void OnEnd()
    {
    }
}
