using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Action = Unity.Behavior.Action; // The Unity.Behavior.NodeDescription attribute defines the name and story (in game concept) in the Behavior Graph editor.

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Despawn danger zone", story: "[Agent] despawns [harmzone]", category: "Action", id: "df1d0dfa0b555c0b522a4be778d0e1d9")]
public partial class DespawnDangerZoneAction : Action
{
    // Define behavior node properties and default values.
    // A property's default value is only applied when the this node is used in a graph instance.
    // Variables using the BlackboardVariable<T> type are exposed as ports on the node and can store
    // either graph instance variable values (read/write) or static values (read-only) from the node.
    // Use this type for properties you want to serialize with the node.
    [SerializeReference] public BlackboardVariable<GameObject> Agent;
    /// <summary>
    /// The zone is only deactivated, not destroyed, so it can be turned back on later.
    /// </summary>
    [SerializeReference] public BlackboardVariable<GameObject> Harmzone;

    // Cache any variables needed for the node's runtime logic

    // OnStart is called when the node is entered. The node has begun execution.
    protected override Status OnStart()
    {
        // Deactivates the zone on entry; the node then succeeds on the first update.
        Harmzone.Value.SetActive(false);
        return Status.Running;
    }

    // OnUpdate is called each time the node is ticked until it returns Succeed or Failed.
    protected override Status OnUpdate()
    {
        return Status.Success;
    }

    // OnEnd is called when the node exits.
    protected override void OnEnd()
    {
    }
}
