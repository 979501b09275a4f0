/*
 * Circles a NavMeshAgent around a target by moving it directly each frame along the horizontal
 * tangent, while turning it to face the target. When the agent drifts outside a distance band, it
 * also steps inward or outward. OnStart saves the agent's speed, angular speed, rotation, stopped
 * and avoidance settings and then overrides them. OnEnd warps the agent to its transform and
 * restores those settings, so the two hooks must run as a pair. The node succeeds once
 * StrafeDuration seconds have passed.
 */
using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using UnityEngine.AI;
using Action = Unity.Behavior.Action;

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Strafe", story: "[Agent] strafes around [Target]", category: "Action", id: "d821561b85c3417842cfe1cb721b7bf5")]
public partial class StrafeAction : Action
{
    [SerializeReference] public BlackboardVariable<GameObject> Agent;
    [SerializeReference] public BlackboardVariable<GameObject> Target;

    [Header("Strafe Settings")]
    public float MoveSpeed = 3.5f;
    public float DesiredDistance = 3f;
    public float DistanceTolerance = 0.4f;
    public float RotationSpeed = 8f;
    public float StrafeDuration = 0.01f;
    
    [Header("Direction")]
    public bool RandomizeDirectionOnStart = true;
    public int FixedDirection = 1;

    private NavMeshAgent _navAgent;
    private float _timer;
    private float _circleDirection;
    private float _oldSpeed;
    private float _oldAngularSpeed;
    private bool _oldUpdateRotation;
    private bool _oldIsStopped;
    private int _oldAvoidancePriority;

    protected override Status OnStart()
    {
        if (Agent.Value == null || Target.Value == null)
        {
            return Status.Failure;
        }

        _navAgent = Agent.Value.GetComponent<NavMeshAgent>();
        if (_navAgent == null)
        {
            return Status.Failure;
        }

        _timer = 0f;

        // A random direction picks -1 with 60% probability. Otherwise the sign of FixedDirection
        // is used, and Mathf.Sign gives 1 for zero or positive values, so FixedDirection 0 or 5
        // circles one way and -2 circles the other.
        _circleDirection = RandomizeDirectionOnStart
            ? (UnityEngine.Random.value < 0.6f ? -1f : 1f)
            : Mathf.Sign(FixedDirection) == 0 ? 1f : Mathf.Sign(FixedDirection);

        _oldSpeed = _navAgent.speed;
        _oldAngularSpeed = _navAgent.angularSpeed;
        _oldUpdateRotation = _navAgent.updateRotation;
        _oldIsStopped = _navAgent.isStopped;
        _oldAvoidancePriority = _navAgent.avoidancePriority;

        // Clearing the path and zeroing rotation and angular speed stop the agent from steering
        // itself, so only Move and RotateTowardsTarget drive it.
        _navAgent.ResetPath();
        _navAgent.isStopped = false;
        _navAgent.updateRotation = false;
        _navAgent.speed = MoveSpeed;
        _navAgent.angularSpeed = 0f;
        // In NavMeshAgent a lower avoidance number means higher importance, so other agents tend
        // to give way while this one strafes.
        _navAgent.avoidancePriority = 20;

        return Status.Running;
    }

    protected override Status OnUpdate()
    {
        if (_navAgent == null || Agent.Value == null || Target.Value == null)
        {
            return Status.Failure;
        }

        _timer += Time.deltaTime;

        Vector3 selfPos = Agent.Value.transform.position;
        Vector3 toTarget = Target.Value.transform.position - selfPos;
        // Flattening onto the ground plane keeps height differences out of both the distance and
        // the direction.
        toTarget.y = 0f;

        float distance = toTarget.magnitude;
        // At near-zero distance there is no usable direction, so the frame is skipped. The timer
        // has already advanced, but success waits for a later frame.
        if (distance < 0.001f)
        {
            return Status.Running;
        }

        Vector3 toTargetDir = toTarget.normalized;
        // Crossing the flat direction with up gives a perpendicular on the ground plane, and
        // _circleDirection decides which way round the target that perpendicular points.
        Vector3 tangent = Vector3.Cross(toTargetDir, Vector3.up) * _circleDirection;

        Vector3 radialCorrection = Vector3.zero;
        // Inside DesiredDistance plus or minus DistanceTolerance there is no correction. For
        // example, with 3 and 0.4, a distance of 4 moves inward, 2 moves outward and 3.2 moves
        // purely sideways.
        if (distance > DesiredDistance + DistanceTolerance)
        {
            radialCorrection = toTargetDir;
        }
        else if (distance < DesiredDistance - DistanceTolerance)
        {
            radialCorrection = -toTargetDir;
        }

        // The tangent and the correction are both unit length and perpendicular, so normalizing
        // their sum keeps the speed constant and turns the path 45 degrees.
        Vector3 moveDir = (tangent + radialCorrection).normalized;

        Vector3 move = moveDir * (MoveSpeed * Time.deltaTime);
        // Move shifts the agent directly, without a path, and the agent stays constrained to the
        // NavMesh.
        _navAgent.Move(move);

        RotateTowardsTarget(toTargetDir);

        // The default StrafeDuration of 0.01 is shorter than one 60-fps frame, so by default the
        // node succeeds on its first update after a single move.
        if (_timer >= StrafeDuration)
        {
            return Status.Success;
        }

        return Status.Running;
    }

    protected override void OnEnd()
    {
        // No agent settings were saved or overridden when OnStart found no NavMeshAgent, so there
        // is nothing to restore.
        if (_navAgent == null)
        {
            return;
        }

        _navAgent.ResetPath();
        // Warp places the agent at the transform's current position after the manual moves, before
        // the saved settings are put back.
        _navAgent.Warp(Agent.Value.transform.position);

        _navAgent.speed = _oldSpeed;
        _navAgent.angularSpeed = _oldAngularSpeed;
        _navAgent.updateRotation = _oldUpdateRotation;
        _navAgent.isStopped = _oldIsStopped;
        _navAgent.avoidancePriority = _oldAvoidancePriority;
    }

    private void RotateTowardsTarget(Vector3 toTargetDir)
    {
        if (toTargetDir.sqrMagnitude < 0.0001f)
        {
            return;
        }

        Quaternion targetRot = Quaternion.LookRotation(toTargetDir);
        // Slerp with RotationSpeed times deltaTime closes a fraction of the remaining angle each
        // frame, for example 8 times 0.016 is about 13%.
        Agent.Value.transform.rotation = Quaternion.Slerp(
            Agent.Value.transform.rotation,
            targetRot,
            RotationSpeed * Time.deltaTime);
    }
}
