/*
 * A behavior action that creates an object from Prefab at the player's position through
 * GenericRuntimeFactory, scaled to 20 on every axis. It stores that object in the DangerZone
 * blackboard variable and succeeds once Duration seconds have passed. Unlike
 * SpawnHarmozoneOnTargetAction, it does not destroy what it spawned when it ends.
 */
using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Factory;
using Object = UnityEngine.Object;
using Action = Unity.Behavior.Action;

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Spawn Warning Zone on Player", story: "Spawn [DangerZone] warning with [Prefab] on [Player] for [Duration]", category: "Action", id: "e883a1a7aa0cce5a1c1d2c72381095d5")]
public partial class SpawnWarningZoneOnPlayerAction : Action
{
    [SerializeReference] public BlackboardVariable<GameObject> DangerZone;
    [SerializeReference] public BlackboardVariable<GameObject> Prefab;
    [SerializeReference] public BlackboardVariable<GameObject> Player;
    [SerializeReference] public BlackboardVariable<float> Duration;

    private float _timer = 0;
    private BossHarmZoneController _zoneController;
    
    protected override Status OnStart()
    {
        if (Prefab.Value == null || Player.Value == null)
        {
            return Status.Failure;
        }
        
        var scale = new Vector3(20, 20, 20);
        // Writing the object into the blackboard variable hands it to any other node bound to that
        // same variable.
        DangerZone.Value = GenericRuntimeFactory.Create(Prefab.Value, Player.Value.transform.position, Quaternion.identity, scale);
        
        return Status.Running;
    }

    protected override Status OnUpdate()
    {
        // With a Duration of zero, the node succeeds on its first update.
        if (_timer >= Duration.Value)
        {
            return Status.Success;
        }
        _timer += Time.deltaTime;
        return Status.Running;
    }

    protected override void OnEnd()
    {
        // The timer is reset so that a later run of this node counts from zero again.
        _timer = 0;
    }
}
