/*
 * A behavior action that creates an object from the DangerZone prefab at the player's position
 * through GenericRuntimeFactory, scaled to 20 on every axis. It keeps the object for five seconds
 * and destroys it when the node ends. It fails when either blackboard object is missing.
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
[NodeDescription(name: "Spawn harmozone on target", story: "Spawns [DangerZone] on [Player]", category: "Action", id: "deb5775400cd4ffb9a3b7d424198eea9")]
public partial class SpawnHarmozoneOnTargetAction : Action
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
        _harmZone = GenericRuntimeFactory.Create(DangerZone.Value, Player.Value.transform.position, Quaternion.identity, scale);
        return Status.Running;
    }

    protected override Status OnUpdate()
    {
        // The check runs before the increment, so success arrives on the first update after five
        // seconds have built up.
        if (_timer >= _harmZoneDuration)
        {
            return Status.Success;
        }
        _timer += Time.deltaTime;
        return Status.Running;
    }

    protected override void OnEnd()
    {
        // Resetting the timer lets the same node instance time a fresh five seconds when it runs
        // again.
        _timer = 0;
        // Unity's Object.Destroy removes the object at the end of the current frame rather than at
        // once.
        Object.Destroy(_harmZone);
    }
}
