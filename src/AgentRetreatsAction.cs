using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using UnityEngine.AI;
using Action = Unity.Behavior.Action; // The Unity.Behavior.NodeDescription attribute defines the name and story (in game concept) in the Behavior Graph editor.

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Agent retreats", story: "[Agent] retreats from the [Player] until [OutOfReach]", category: "Action", id: "cf204dc81e4959a66f2b2a698132a344")]
public partial class AgentRetreatsAction : Action
{
    // Define behavior node properties and default values.
    // A property's default value is only applied when the this node is used in a graph instance.
    // Variables using the BlackboardVariable<T> type are exposed as ports on the node and can store
    // either graph instance variable values (read/write) or static values (read-only) from the node.
    // Use this type for properties you want to serialize with the node.
    [SerializeReference] public BlackboardVariable<GameObject> Agent;
    /// <summary>
    /// Position the agent moves away from; only read once, when the node starts.
    /// </summary>
    [SerializeReference] public BlackboardVariable<GameObject> Player;
    [SerializeReference] public BlackboardVariable<float> OutOfReach;

    // Cache any variables needed for the node's runtime logic
    private NavMeshAgent _navAgent;

    // OnStart is called when the node is entered. The node has begun execution.
    protected override Status OnStart()
    {
        _navAgent = Agent.Value.GetComponent<NavMeshAgent>();

        Vector3 direction = Player.Value.transform.position - Agent.Value.transform.position;

        // The target is OutOfReach units straight behind the agent, opposite the player. For
        // example, with the player 3 units ahead and OutOfReach 10, the agent aims 10 units behind
        // itself. If the two positions match, the normalized direction is zero and the destination
        // is the agent's own position.
        Vector3 destination = Agent.Value.transform.position + (-direction.normalized) * OutOfReach.Value;

        _navAgent.SetDestination(destination);
        return Status.Running;
    }

    // OnUpdate is called each time the node is ticked until it returns Succeed or Failed.
    protected override Status OnUpdate()
    {
        // remainingDistance can still read 0 while the path is pending, so a pending path does not
        // count as arrival.
        if (!_navAgent.pathPending && _navAgent.remainingDistance <= _navAgent.stoppingDistance)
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
