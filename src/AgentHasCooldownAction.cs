/*
 * Waits until Cooldown seconds of frame time have passed, then succeeds; OnStart zeroes the
 * counter and each OnUpdate adds Time.deltaTime.
 */
using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Action = Unity.Behavior.Action;

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Agent has cooldown", story: "[Agent] is in [cooldown]", category: "Action", id: "de17ebc419903c0a367529351bceb867")]
public partial class AgentHasCooldownAction : Action
{
    [SerializeReference] public BlackboardVariable<GameObject> Agent;
    [SerializeReference] public BlackboardVariable<float> Cooldown;

    private float _currentDelay;

    protected override Status OnStart()
    {
        _currentDelay = 0;
        return Status.Running;
    }

    protected override Status OnUpdate()
    {
        // The check runs before adding, so the tick that crosses Cooldown still returns Running; a
        // Cooldown of zero succeeds on the first update.
        if (_currentDelay < Cooldown)
        {
            _currentDelay += Time.deltaTime;
            return Status.Running;
        }

        _currentDelay = 0;
        return Status.Success;
    }

    protected override void OnEnd()
    {
    }
}
