/*
 * A behavior action that sets the blackboard agent's NavMeshAgent speed to a blackboard value. It
 * fails when the agent has no NavMeshAgent and otherwise succeeds on the next update.
 */
using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using UnityEngine.AI;
using Action = Unity.Behavior.Action;

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Set agent speed ", story: "Set [agent] [speed]", category: "Action", id: "90d349d711411433e2b1080c6b891ad2")]
public partial class SetAgentSpeedAction : Action
{
    [SerializeReference] public BlackboardVariable<GameObject> Agent;
    [SerializeReference] public BlackboardVariable<float> Speed;

    protected override Status OnStart()
    {
        var navAgent = Agent.Value.GetComponent<NavMeshAgent>();
        if (navAgent == null)
        {
            return Status.Failure;
        }

        // The new speed stays in place after the node ends, because nothing here restores the old
        // one.
        navAgent.speed = Speed.Value;
        return Status.Running;
    }

    protected override Status OnUpdate()
    {
        return Status.Success;
    }

    protected override void OnEnd()
    {
    }
}
