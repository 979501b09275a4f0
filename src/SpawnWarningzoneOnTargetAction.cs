/*
 * Behavior-tree action that clones a danger-zone object at the player's current position and keeps
 * running for a timed wait before reporting success. OnStart spawns the clone, OnUpdate adds frame
 * time to a timer, and OnEnd resets that timer and destroys the clone.
 */
using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Unity.Behavior.GraphFramework;
using Factory;
using Object = UnityEngine.Object;
using Action = Unity.Behavior.Action;

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Spawn warningzone on target", story: "Spawns warning [DangerZone] on [Player]", category: "Action", id: "4b0e3f6a9c2d41e7b85f1a6d3c9e7b20")]
public partial class SpawnWarningzoneOnTargetAction : Action
{
    [SerializeReference] public BlackboardVariable<GameObject> DangerZone;
    [SerializeReference] public BlackboardVariable<GameObject> Player;

    private float _timer = 0;
    private readonly float _warningZoneDuration = 5;
    private GameObject _warningZone;
    
    protected override Status OnStart()
    {
        // If either blackboard variable is empty, the node fails before anything is spawned.
        if (DangerZone.Value == null || Player.Value == null)
        {
            return Status.Failure;
        }
        
        var scale = new Vector3(20, 20, 20);
        // Kept apart from the blackboard reference, so every run clones the original asset.
        _warningZone = GenericRuntimeFactory.Create(DangerZone.Value, Player.Value.transform.position, Quaternion.identity, scale);
        
        return Status.Running;
    }

    protected override Status OnUpdate()
    {
        // The wait is a fixed 5 seconds; the spawned zone is destroyed when the node ends.
        if (_timer >= _warningZoneDuration)
        {
            return Status.Success;
        }
        
        // The timer is checked before it is increased, so success arrives one update after five
        // seconds have built up; at 60 fps, that is about 301 updates.
        _timer += Time.deltaTime;
        return Status.Running;
    }

    protected override void OnEnd()
    {
        // Resetting here lets a rerun of the node wait the full duration again.
        _timer = 0;
        Object.Destroy(_warningZone);
    }
}
