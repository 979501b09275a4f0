/*
 * A behavior action that releases the root on the target's PlayerController and reports success
 * directly from OnStart.
 */
using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Action = Unity.Behavior.Action;

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Unroot Player", story: "[Agent] unroots [Target]", category: "Action", id: "f38975e404fcf8886b6b0edd1a00ba26")]
public partial class UnrootPlayerAction : Action
{
    [SerializeReference] public BlackboardVariable<GameObject> Agent;
    [SerializeReference] public BlackboardVariable<GameObject> Target;

    private PlayerController _playerController;

    protected override Status OnStart()
    {
        _playerController = Target.Value.GetComponent<PlayerController>();
        // This releases the root no matter which node applied it, so it also clears a root set by
        // RootPlayerAction before that node ends.
        _playerController.SetPlayerUnRooted();
        return Status.Success;
    }

    protected override Status OnUpdate()
    {
        return Status.Success;
    }

    protected override void OnEnd()
    {
    }
}
