/*
 * A behavior action that plays the blackboard AudioPitchManager once and fails when none is
 * assigned.
 */
using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Action = Unity.Behavior.Action;

[Serializable, GeneratePropertyBag]
[NodeDescription(
    name: "Play AudioSource",
    story: "Play [AudioManager]",
    category: "Action",
    description: "",
    id: "3ff3cf14987ebbe2934955e227c4b277")]
public partial class PlayAudioSourceAction : Action
{
    [SerializeReference] public BlackboardVariable<AudioPitchManager> AudioManager;

    protected override Status OnStart()
    {
        if (AudioManager.Value == null)
        {
            return Status.Failure;
        }
        
        AudioManager.Value.PlaySound();
        // Returning Running here delays success until OnUpdate, so the node takes one extra tick
        // before it completes.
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
