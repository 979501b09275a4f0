using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Action = Unity.Behavior.Action; // The Unity.Behavior.NodeDescription attribute defines the name and story (in game concept) in the Behavior Graph editor.// Decorate the class with Serializable and GeneratePropertyBag attributes for property bag generation.

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Look at Taget", story: "[Agent] rotates towards [Target] at [speed]", category: "Action", id: "33c0eb2b9adc72e1b352cae9410c5987")]
public partial class LookAtTagetAction : Action
{
    // Define behavior node properties and default values.
    // A property's default value is only applied when the this node is used in a graph instance.
    // Variables using the BlackboardVariable<T> type are exposed as ports on the node and can store
    // either graph instance variable values (read/write) or static values (read-only) from the node.
    // Use this type for properties you want to serialize with the node.
    [SerializeReference] public BlackboardVariable<Transform> Agent;
    /// <summary>
    /// Agent is a Transform port here, unlike the GameObject ports in the other nodes.
    /// </summary>
    [SerializeReference] public BlackboardVariable<GameObject> Target;
    [SerializeReference] public BlackboardVariable<float> Speed;

    // Cache any variables needed for the node's runtime logic

    // OnStart is called when the node is entered. The node has begun execution.
    protected override Status OnStart()
    {
        return Status.Running;
    }

    // OnUpdate is called each time the node is ticked until it returns Succeed or Failed.
    protected override Status OnUpdate()
    {
        Vector3 direction = Target.Value.transform.position - Agent.Value.position;
        // Yaw only; any height difference between agent and target is ignored.
        direction.y = 0f;
        // A target at almost the same spot gives no usable direction, so the node succeeds at
        // once.
        if (direction.sqrMagnitude < 0.001f)
        {
            return Status.Success;
        }
        Quaternion targetRotation = Quaternion.LookRotation(direction);
        // Slerp with a per-frame fraction eases in and slows as it nears the target. If Speed
        // times deltaTime is 1 or more, it snaps at once.
        Agent.Value.rotation = Quaternion.Slerp(Agent.Value.rotation, targetRotation, Speed * Time.deltaTime);
        
        // Finishes within 5 degrees, because the easing would take very long to close the last
        // gap.
        if (Quaternion.Angle(Agent.Value.rotation, targetRotation) < 5.0f)
        {
            return Status.Success;
        }
        return Status.Running;
    }

    // OnEnd is called when the node exits.
    protected override void OnEnd()
    {
    }
}
