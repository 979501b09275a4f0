/*
 * A behavior action node that takes Boss, Spawns and Enemies blackboard variables. It returns
 * Running from its start and succeeds on the first update without changing any state.
 */
using System;
using System.Collections.Generic;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Action = Unity.Behavior.Action;

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Spawn Enemies", story: "[Boss] [Spawns] [Enemies]", category: "Action", id: "da707997df31045ee1ebd663b8e013c8")]
public partial class SpawnEnemiesAction : Action
{
    [SerializeReference] public BlackboardVariable<GameObject> Boss;
    [SerializeReference] public BlackboardVariable<GameObject> Spawns;
    [SerializeReference] public BlackboardVariable<List<GameObject>> Enemies;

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
