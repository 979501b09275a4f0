/*
 * A behavior action that activates the blackboard Zone GameObject at start and succeeds on the
 * next update. The zone stays active after the node ends.
 */
using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Action = Unity.Behavior.Action;

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Spawn harm zone", story: "[Agent] spawns danger [zone]", category: "Action", id: "92c5e87f721e8d780128f6158632f262")]
public partial class SpawnHarmZoneAction : Action
{
    [SerializeReference] public BlackboardVariable<GameObject> Agent;
    [SerializeReference] public BlackboardVariable<GameObject> Zone;

    protected override Status OnStart()
    {
        Zone.Value.SetActive(true);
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
