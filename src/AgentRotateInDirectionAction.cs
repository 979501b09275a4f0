/*
 * Turns an agent in place by a fixed yaw offset from the way it faced when the node started.
 * OnStart takes the flat forward direction, computes the target rotation once through
 * SetTargetRotation and stops the NavMeshAgent from rotating. OnUpdate steps toward that target at
 * RotationSpeed degrees per second, and OnEnd hands rotation back to the agent.
 */
using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using UnityEngine.AI;
using Action = Unity.Behavior.Action; // The Unity.Behavior.NodeDescription attribute defines the name and story (in game concept) in the Behavior Graph editor.

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Agent rotate in direction", story: "[Agent] rotates by [degrees]", category: "Action", id: "afece8b9de18867b9830a0e7cb685744")]
public partial class AgentRotateInDirectionAction : Action
{
    [SerializeReference] public BlackboardVariable<GameObject> Agent;
    [SerializeReference] public BlackboardVariable<float> Degrees;

    private Transform _agentTransform;
    private NavMeshAgent _navMeshAgent;
    private Quaternion _targetRotation;

    private const float RotationSpeed = 100.0f;
    private const float FinishTolerance = 0.1f;
    private float _rotationAmount;

    protected override Status OnStart()
    {
        _rotationAmount = Degrees.Value;
        _navMeshAgent = Agent.Value.GetComponent<NavMeshAgent>();
        // Only OnUpdate turns the transform while this is off; OnEnd turns it back on.
        _navMeshAgent.updateRotation = false;

        _agentTransform = Agent.Value.transform;

        Vector3 facingDirection = _agentTransform.forward;
        facingDirection.y = 0f;
        // A forward pointing nearly straight up or down flattens to almost zero length, so the raw
        // forward is used instead.
        if (facingDirection.sqrMagnitude < 0.0001f)
        {
            facingDirection = _agentTransform.forward;
        }
        facingDirection.Normalize();

        SetTargetRotation(facingDirection, _rotationAmount);

        return Status.Running;
    }

    protected override Status OnUpdate()
    {
        _agentTransform.rotation = Quaternion.RotateTowards(
            _agentTransform.rotation,
            _targetRotation,
            RotationSpeed * Time.deltaTime
        );

        // Turning 90 degrees at 100 degrees per second takes about 0.9 seconds, and the snap below
        // clears the leftover error.
        if (Quaternion.Angle(_agentTransform.rotation, _targetRotation) <= FinishTolerance)
        {
            _agentTransform.rotation = _targetRotation;
            return Status.Success;
        }

        return Status.Running;
    }

    protected override void OnEnd()
    {
        if (_navMeshAgent != null)
        {
            _navMeshAgent.updateRotation = true;
        }
    }

    private void SetTargetRotation(Vector3 baseDirection, float angleOffsetDegrees)
    {
        Vector3 rotatedDirection = Quaternion.Euler(0f, angleOffsetDegrees, 0f) * baseDirection;
        _targetRotation = Quaternion.LookRotation(rotatedDirection.normalized, Vector3.up);
    }
}
