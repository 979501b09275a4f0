/*
 * A behavior action node with a Player blackboard variable. It returns Running from its start and
 * succeeds on the first update without changing any state.
 */
using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Action = Unity.Behavior.Action;

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Spawn Warning Zone", story: "Spawns WarningZone on [Player]", category: "Action", id: "339700c0d3ed197eeb31c06c7d05ff75")]
public partial class SpawnWarningZoneAction : Action
{
    [SerializeReference] public BlackboardVariable<GameObject> Player;

    protected override Status OnStart()
    {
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
