/*
 * A behavior action that waits a blackboard number of seconds. If the agent has an EnemyAlertPulse
 * component, it fires that component's alert once at the start.
 */
using System;
using Unity.Behavior;
using UnityEngine;
using Unity.Properties;
using VFX;
using Action = Unity.Behavior.Action;

[Serializable, Unity.Properties.GeneratePropertyBag]
[Unity.Behavior.NodeDescription(name: "Prepare Attack", story: "[Agent] prepares attack for [seconds]", category: "Action", id: "95aa4aec2a4559d86920b0a4580351a0")]
public partial class PrepareAttackAction : Action
{
    [SerializeReference] public BlackboardVariable<GameObject> Agent;
    [SerializeReference] public BlackboardVariable<float> Seconds;
    
    private float _timer;
    
    protected override Status OnStart()
    {
        _timer = Seconds.Value;

        if (Agent.Value != null && Agent.Value.TryGetComponent<EnemyAlertPulse>(out var pulse))
        {
            pulse.TriggerAlert();
        }

        return Status.Running;
    }

    protected override Status OnUpdate()
    {
        // The check comes before the decrement, so a duration of zero or less succeeds on the
        // first update. For example, 1 second at 0.25-second frames falls to 0 after four updates
        // and succeeds on the fifth.
        if (_timer <= 0f)
        {
            return Status.Success;
        }
        
        _timer -= Time.deltaTime;
        return Status.Running;
    }

    protected override void OnEnd()
    {
    }
}
