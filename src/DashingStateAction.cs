using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using UnityEngine.AI;
using Action = Unity.Behavior.Action; // The Unity.Behavior.NodeDescription attribute defines the name and story (in game concept) in the Behavior Graph editor.

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Dashing State", story: "[Agent] dashes around [Target] at [Speed]", category: "Action", id: "537d1dc753efd0fef2eefbc43150a26e")]
public partial class DashingStateAction : Action
{
    [SerializeReference] public BlackboardVariable<GameObject> Agent;
    [SerializeReference] public BlackboardVariable<GameObject> Target;
    [SerializeReference] public BlackboardVariable<float> Speed;

    private NavMeshAgent _navAgent;

    private float _oldAcceleration;
    private float _oldSpeed;

    /// <summary>
    /// Raised for the dash and restored from _oldAcceleration on exit.
    /// </summary>
    private const float MaxAcceleration = 100.0f;
    private const float DashDirectionDegree = 45.0f;
    private const float DashDistance = 10.0f;
    
    // OnStart is called when the node is entered. The node has begun execution.
    protected override Status OnStart()
    {
        if (Agent.Value == null || Target.Value == null)
        {
            return Status.Failure;
        }
        _navAgent = Agent.Value.GetComponent<NavMeshAgent>();
        
        _navAgent.updateRotation = false;
        
        _oldAcceleration = _navAgent.acceleration;
        _navAgent.acceleration = MaxAcceleration;
        // Speed is saved and restored when the node ends.
        _oldSpeed = _navAgent.speed;
        _navAgent.speed = Speed.Value;

        // Picks left or right with equal chance.
        float dashDirection = UnityEngine.Random.value < 0.5f ? DashDirectionDegree : -DashDirectionDegree;
        // 10 units along forward rotated by 45 degrees, about 7.07 units ahead and 7.07 units to
        // the side.
        Vector3 destination = GetDashTarget(_navAgent.transform.forward, new Vector3(0, dashDirection, 0), _navAgent.transform.position, DashDistance);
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
        _navAgent.speed = _oldSpeed;
        _navAgent.updateRotation = true;
    }

    bool ValidateDestination(NavMeshAgent navMeshAgent)
    {
        bool hasReachedDestination = navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance;
        bool isNotMoving = navMeshAgent.velocity.sqrMagnitude == 0f;
        float tolerance = 5.0f;
        // The extra 5 unit check keeps a pending path, which reads remainingDistance 0, from
        // counting as arrival while the agent is still far from the destination.
        bool isNearTarget = Vector3.Distance(_navAgent.destination, _navAgent.transform.position) <= tolerance;
        return hasReachedDestination && isNotMoving && isNearTarget;
    }
    
    private Vector3 GetDashTarget(Vector3 forward, Vector3 turnDirection, Vector3 currentPosition, float distance)
    {
        // Rotate the forward vector by the specified turn direction angle
        Vector3 rotatedForward = Quaternion.Euler(turnDirection) * forward;

        // Normalize the rotated vector to ensure it has a consistent magnitude
        rotatedForward.Normalize();

        // Calculate the target position by adding the rotated direction scaled by the specified distance
        return currentPosition + rotatedForward * distance;
    }
}
