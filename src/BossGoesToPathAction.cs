using System;
using System.Collections.Generic;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using UnityEngine.AI;
using Action = Unity.Behavior.Action; // The Unity.Behavior.NodeDescription attribute defines the name and story (in game concept) in the Behavior Graph editor.

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Boss goes to path", story: "[Boss] goes to random [path]", category: "Action", id: "ce4b799aaecf0cc3a115c3f0d2150e38")]
public partial class BossGoesToPathAction : Action
{
    // Define behavior node properties and default values.
    // A property's default value is only applied when the this node is used in a graph instance.
    // Variables using the BlackboardVariable<T> type are exposed as ports on the node and can store
    // either graph instance variable values (read/write) or static values (read-only) from the node.
    // Use this type for properties you want to serialize with the node.
    [SerializeReference] public BlackboardVariable<GameObject> Boss;
    /// <summary>
    /// Candidate patrol points; the list is read when the node starts.
    /// </summary>
    [SerializeReference] public BlackboardVariable<List<GameObject>> Path;
    
    // Cache any variables needed for the node's runtime logic
    private List<GameObject> _pathList = new List<GameObject>();
    private NavMeshAgent _navAgent;

    // OnStart is called when the node is entered. The node has begun execution.
    protected override Status OnStart()
    {
        if (Boss?.Value == null)
        {
            LogFailure("Boss blackboard variable not assigned.");
            return Status.Failure;
        }

        // Uses the blackboard list directly; entries are not copied.
        _pathList = Path.Value;
        Boss.Value.TryGetComponent(out _navAgent);
        // Fails on an empty or missing path, or when the boss has no NavMeshAgent on its root.
        if (_pathList == null || _pathList.Count == 0 || _navAgent == null)
        {
            return Status.Failure;
        }

        SetNavDestination();

        return Status.Running;
    }

    // OnUpdate is called each time the node is ticked until it returns Succeed or Failed.
    protected override Status OnUpdate()
    {
        if (HasReachedDestination(_navAgent))
        {
            return Status.Success;
        }

        return Status.Running;
    }

    // OnEnd is called when the node exits.
    protected override void OnEnd()
    {
        
    }

    private void SetNavDestination()
    {
        Vector3 boss_position = Boss.Value.transform.position;
        // Random.Range with int bounds excludes the upper bound, so every index is valid.
        GameObject target = _pathList[UnityEngine.Random.Range(0, _pathList.Count)];
        // Tries up to three times the list size to find a point at least 2 units away. If every
        // point is near, the last point drawn is used anyway.
        int iterations = _pathList.Count*3;
        for (int i = 0; i < iterations; i++)
        {
            float distance = Vector3.Distance(target.transform.position, boss_position);
            if (distance >= 2f)
            {
                //Path is far away, OK
                break;
            }
            target = _pathList[UnityEngine.Random.Range(0, _pathList.Count)];
        }

        _navAgent.SetDestination(target.transform.position);
    }

    bool HasReachedDestination(NavMeshAgent agent)
    {
        if (agent == null)
        {
            return false;
        }

        // Check if the agent is not calculating and if it's within stopping distance
        if (!agent.pathPending && agent.remainingDistance <= agent.stoppingDistance)
        {
            // Check if the agent has stopped moving
            if (!agent.hasPath || agent.velocity.sqrMagnitude == 0f)
            {
                return true; // Destination reached
            }
        }

        return false; // Still moving or calculating path
    }
}
