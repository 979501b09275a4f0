using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using UnityEngine.AI;
using Action = Unity.Behavior.Action;
// The Unity.Behavior.NodeDescription attribute defines the name and story (in game concept) in the Behavior Graph editor.
[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Attack Melee", story: "[Agent] attack [Target] using [Ability]", category: "Action", id: "5e4c17ec9ab879b73ece44bc33916d86")]
public partial class AttackMeleeAction : Action
{
    // Define behavior node properties and default values.
    // A property's default value is only applied when the this node is used in a graph instance.
    // Variables using the BlackboardVariable<T> type are exposed as ports on the node and can store
    // either graph instance variable values (read/write) or static values (read-only) from the node.
    // Use this type for properties you want to serialize with the node.
    [SerializeReference] public BlackboardVariable<GameObject> Agent;
    [SerializeReference] public BlackboardVariable<GameObject> Target;
    [SerializeReference] public BlackboardVariable<GameObject> Ability;
    /// <summary>
    /// Plain fields, not blackboard ports, so they are set per node in the graph and not from the
    /// blackboard.
    /// </summary>
    public float DashSpeed = 20;
    /// <summary>
    /// Not read by this node; the dash ends when the destination is reached, not after a set time.
    /// </summary>
    public float DashDuration = 0.5f;

    // Cache any variables needed for the node's runtime logic
    private Vector3 _playerDirection;
    private Vector3 _dashDirection;
    private NavMeshAgent _navAgent;
    private CapsuleCollider _collider;

    
    /// <summary>
    /// The agent's original movement values, saved before the dash and restored in OnEnd.
    /// </summary>
    private float _oldAcceleration;
    private float _oldMaxSpeed;

    // OnStart is called when the node is entered. The node has begun execution.
    protected override Status OnStart()
    {
        if (Agent.Value == null || Target.Value == null)
        {
            return Status.Failure;
        }
        
        _navAgent = Agent.Value.GetComponent<NavMeshAgent>();
        _collider = Agent.Value.GetComponentInChildren<CapsuleCollider>();
        
        // Priority 0 is the most important in avoidance, so other agents move aside during the
        // dash.
        _navAgent.avoidancePriority = 0;

        
        _oldAcceleration = _navAgent.acceleration;
        _oldMaxSpeed = _navAgent.speed;
        // A high acceleration lets the agent reach DashSpeed almost at once.
        _navAgent.acceleration = 100;
        _navAgent.speed = DashSpeed;
        // Dashes 8 units along the agent's current forward direction, not toward Target; the agent
        // should face the target before this node runs.
        Vector3 destination = GetDashTarget(_navAgent.transform.position, 8);
        _navAgent.SetDestination(destination);

        return Status.Running;
    }

    // OnUpdate is called each time the node is ticked until it returns Succeed or Failed.
    protected override Status OnUpdate()
    {
        if (ValidateDestination(_navAgent))
        {
            return Status.Success;
        }
        return Status.Running;
    }

    // OnEnd is called when the node exits.
    protected override void OnEnd()
    {
        // OnStart failed before an agent was cached, so there is nothing to restore.
        if (_navAgent == null) return;
        _navAgent.acceleration = _oldAcceleration;
        _navAgent.speed = _oldMaxSpeed;
        // Restores to 50, not to the value the agent had before the dash.
        _navAgent.avoidancePriority = 50;
    }

    private bool ValidateDestination(NavMeshAgent navMeshAgent)
    {
        // A pending path still reads a remainingDistance of 0, so it does not count as arrival.
        return !navMeshAgent.pathPending && navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance;
    }
    
    private Vector3 GetDashTarget(Vector3 currentPosition, float distance)
    {
        return currentPosition + _navAgent.transform.forward * distance;
    }
}
