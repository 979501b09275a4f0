using System;
using Enemy;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Action = Unity.Behavior.Action; // The Unity.Behavior.NodeDescription attribute defines the name and story (in game concept) in the Behavior Graph editor.

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Boss Transition to next phase", story: "[Boss] transitions to next [phase] on [HPProcentThreshold]", category: "Action", id: "138c57836ed11166fae19f06f9932f18")]
public partial class BossTransitionToNextPhaseAction : Action
{
    // Define behavior node properties and default values.
    // A property's default value is only applied when the this node is used in a graph instance.
    // Variables using the BlackboardVariable<T> type are exposed as ports on the node and can store
    // either graph instance variable values (read/write) or static values (read-only) from the node.
    // Use this type for properties you want to serialize with the node.
    [SerializeReference] public BlackboardVariable<GameObject> Boss;
    [SerializeReference] public BlackboardVariable<Behaviour> Phase;
    /// <summary>
    /// Read through the port but not compared against health in this node.
    /// </summary>
    [SerializeReference] public BlackboardVariable<float> HPProcentThreshold;
    
    private Health _health;
    private float _healthThreshold;
    // OnStart is called when the node is entered. The node has begun execution.
    protected override Status OnStart()
    {
        if (Boss.Value == null)
        {
            return Status.Failure;
        }

        // Health may sit on the boss or on any of its children.
        _health = Boss.Value.GetComponentInChildren<Health>();
        if (_health == null)
        {
            return Status.Failure;
        }

        // When the boss and its Health component are found, the node succeeds on the first update;
        // no phase change happens here.
        return Status.Running;
    }

    // OnUpdate is called each time the node is ticked until it returns Succeed or Failed.
    protected override Status OnUpdate()
    {
        return Status.Success;
    }

    // OnEnd is called when the node exits.
    protected override void OnEnd()
    {
    }
}
