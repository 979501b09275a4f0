using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Unity.Behavior.GraphFramework;
using Factory;
using Action = Unity.Behavior.Action;

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Spawn warningzone on target", story: "Spawns warning [DangerZone] on [Player]", category: "Action", id: "deb5775400cd4ffb9a3b7d424198eea9")]
public partial class SpawnWarningzoneOnTargetAction : Action
{
    [SerializeReference] public BlackboardVariable<GameObject> DangerZone;
    [SerializeReference] public BlackboardVariable<GameObject> Player;

    private float _timer = 0;
    private readonly float _harmZoneDuration = 5;
    private GameObject _harmZone;
    
    protected override Status OnStart()
    {
        if (DangerZone.Value == null || Player.Value == null)
        {
            return Status.Failure;
        }
        
        var scale = new Vector3(20, 20, 20);
        // The instance replaces the blackboard reference it was cloned from, so the next run
        // clones the earlier instance rather than the original asset.
        DangerZone.Value = GenericRuntimeFactory.Create(DangerZone.Value, Player.Value.transform.position, Quaternion.identity, scale);
        
        return Status.Running;
    }

    protected override Status OnUpdate()
    {
        // The wait is a fixed 5 seconds, and the spawned zone is never destroyed here.
        if (_timer >= _harmZoneDuration)
        {
            return Status.Success;
        }
        
        _timer += Time.deltaTime;
        return Status.Running;
    }

    protected override void OnEnd()
    {
        _timer = 0;
    }
}
