using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using UnityEngine.AI;
using Action = Unity.Behavior.Action; // The Unity.Behavior.NodeDescription attribute defines the name and story (in game concept) in the Behavior Graph editor.

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Chase Until In Range", story: "[Agent] chases [Target] until [Zone] is in range", category: "Action", id: "a1b2c3d4e5f6a7b8c9d0e1f2a3b4c5d6")]
public partial class ChaseUntilInRangeAction : Action
{
    // Define behavior node properties and default values.
    // A property's default value is only applied when the this node is used in a graph instance.
    // Variables using the BlackboardVariable<T> type are exposed as ports on the node and can store
    // either graph instance variable values (read/write) or static values (read-only) from the node.
    // Use this type for properties you want to serialize with the node.
    [SerializeReference] public BlackboardVariable<GameObject> Agent;
    [SerializeReference] public BlackboardVariable<GameObject> Target;
    [SerializeReference] public BlackboardVariable<GameObject> Zone;

    // Cache any variables needed for the node's runtime logic
    private NavMeshAgent _navAgent;
    /// <summary>
    /// World-space radius of the zone sphere, used both as the stopping distance and as the success
    /// check.
    /// </summary>
    private float _range;

    // OnStart is called when the node is entered. The node has begun execution.
    protected override Status OnStart()
    {
        _navAgent = Agent.Value.GetComponent<NavMeshAgent>();
        SphereCollider sphereCollider = Zone.Value.GetComponent<SphereCollider>();
        // Only the x scale is used, so the sphere should be scaled evenly. For example, a radius
        // of 0.5 with a scale of 6 gives 3 units.
        _range = sphereCollider.radius * Zone.Value.transform.lossyScale.x;
        // Overwrites the agent's stopping distance and does not restore it on exit.
        _navAgent.stoppingDistance = _range;
        _navAgent.isStopped = false;
        _navAgent.SetDestination(Target.Value.transform.position);
        return Status.Running;
    }

    // OnUpdate is called each time the node is ticked until it returns Succeed or Failed.
    protected override Status OnUpdate()
    {
        // Sets the destination again every tick so the agent follows a moving target.
        _navAgent.SetDestination(Target.Value.transform.position);
        // Compares straight-line distance, not path length, so a target behind a wall can count as
        // in range.
        if (Vector3.Distance(Agent.Value.transform.position, Target.Value.transform.position) <= _range)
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
