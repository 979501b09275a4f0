using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Action = Unity.Behavior.Action; // The Unity.Behavior.NodeDescription attribute defines the name and story (in game concept) in the Behavior Graph editor.

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Calculate Distance", story: "[Agents] calculates [distance] from [Target]", category: "Action", id: "fbc59e47444c0de17fcfd149d7e01f7d")]
public partial class CalculateDistanceAction : Action
{
    // Define behavior node properties and default values.
    // A property's default value is only applied when the this node is used in a graph instance.
    // Variables using the BlackboardVariable<T> type are exposed as ports on the node and can store
    // either graph instance variable values (read/write) or static values (read-only) from the node.
    // Use this type for properties you want to serialize with the node.
    [SerializeReference] public BlackboardVariable<GameObject> Agents;
    /// <summary>
    /// Output port; it must be bound to a blackboard variable for the result to be visible to other
    /// nodes.
    /// </summary>
    [SerializeReference] public BlackboardVariable<float> Distance;
    [SerializeReference] public BlackboardVariable<GameObject> Target;
    
    // Cache any variables needed for the node's runtime logic

    // OnStart is called when the node is entered. The node has begun execution.
    protected override Status OnStart()
    {
        // The full 3D distance, height included. For example, points (0,0,0) and (3,4,0) give a
        // distance of 5.
        Vector3 distanceVector = Agents.Value.transform.position - Target.Value.transform.position;
        Distance.Value = distanceVector.magnitude;
        // Finishes in OnStart, so OnUpdate is not expected to run for this node.
        return Status.Success;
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
