/*
 * A behavior action that copies position, rotation and local scale from the player transform held
 * by Player.PlayerManager onto a blackboard GameObject. It fails when either is missing and
 * otherwise succeeds on the next update.
 */
using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Action = Unity.Behavior.Action;

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Set Player Transform", story: "Set [PlayerTransform]", category: "Action", id: "19e7c4b432dfddc5d4b25f7f09f40d7d")]
public partial class SetPlayerTransformAction : Action
{
    [SerializeReference] public BlackboardVariable<GameObject> PlayerTransform;
    
    protected override Status OnStart()
    {
        if (PlayerTransform.Value == null || Player.PlayerManager.PlayerTransform == null)
        {
            return Status.Failure;
        }
        
        PlayerTransform.Value.transform.position = Player.PlayerManager.PlayerTransform.position;
        PlayerTransform.Value.transform.rotation = Player.PlayerManager.PlayerTransform.rotation;
        // Local scale is copied as a raw value, so it matches the player's world size only when
        // both objects' parents are scaled alike.
        PlayerTransform.Value.transform.localScale = Player.PlayerManager.PlayerTransform.localScale;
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
