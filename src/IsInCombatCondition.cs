using System;
using Enemy;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Condition = Unity.Behavior.Condition; // The Unity.Behavior.NodeDescription attribute defines the name and story (in game concept) in the Behavior Graph editor.

[Serializable, GeneratePropertyBag]
[Condition(name: "IsInCombat", story: "[Agent] Is In Combat", category: "Conditions", id: "16838e847349cd3f9edf461e0d958e93")]
public partial class IsInCombatCondition : Condition
{
    // Define behavior node properties and default values.
    // A property's default value is only applied when the this node is used in a graph instance.
    // Variables using the BlackboardVariable<T> type are exposed as ports on the node and can store
    // either graph instance variable values (read/write) or static values (read-only) from the node.
    // Use this type for properties you want to serialize with the node.
    [SerializeReference] public BlackboardVariable<GameObject> Agent;

    // Cache any variables needed for the node's runtime logic

    public override bool IsTrue()
    {
        Enemy.Enemy enemy;
        // False when the agent has no Enemy component.
        return Agent.Value.TryGetComponent(out enemy) && enemy.isInCombat;
    }

    public override void OnStart()
    {
        // The result is discarded; evaluation happens when the graph calls IsTrue.
        IsTrue();
    }

    public override void OnEnd()
    {
    }
}
