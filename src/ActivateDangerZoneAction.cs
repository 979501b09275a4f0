using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Action = Unity.Behavior.Action;
using Random = UnityEngine.Random;
// The Unity.Behavior.NodeDescription attribute defines the action's name, story description, and category in the Behavior Graph editor.
[Serializable, GeneratePropertyBag]
[NodeDescription(
    name: "Activate DangerZone",
    story: "Activates [DangerZone] for [Duration]",
    category: "Action",
    id: "a11a737a057aff3e931f83a7e81ec0f6")]
public class ActivateDangerZoneAction : Action
{
    // Define behavior node properties and default values.
    // A property's default value is only applied when the this node is used in a graph instance.
    // Variables using the BlackboardVariable<T> type are exposed as ports on the node and can store
    // either graph instance variable values (read/write) or static values (read-only) from the node.
    // Use this type for properties you want to serialize with the node.
    [SerializeReference] public BlackboardVariable<GameObject> DangerZone;
    /// <summary>
    /// Seconds the zone stays active; the timer counts up from zero with Time.deltaTime each tick.
    /// </summary>
    [SerializeReference] public BlackboardVariable<float> Duration;
    // Cache any variables needed for the node's runtime logic
    private BossHarmZoneController _zoneController;
    /// <summary>
    /// Reset in OnEnd so a re-entered node starts counting from zero again.
    /// </summary>
    private float _timer = 0;

    // OnStart is called when the node is entered. The node has begun execution.
    protected override Status OnStart()
    {
        // Requires a BossHarmZoneController on the DangerZone object itself, not on a child.
        _zoneController = DangerZone.Value.GetComponent<BossHarmZoneController>();
        _zoneController.ActivateDamageZone();
        return Status.Running;
    }

    // OnUpdate is called each time the node is ticked until it returns Succeed or Failed.
    protected override Status OnUpdate()
    {
        // The check runs before adding deltaTime, so success comes one tick after the duration is
        // passed; a Duration of 0 succeeds on the first update.
        if (_timer >= Duration.Value)
        {
            return Status.Success;
        }
        _timer += Time.deltaTime;
        return Status.Running;
    }

    // OnEnd is called when the node exits.
    protected override void OnEnd()
    {
        _timer = 0;
        // The zone object is destroyed on every exit, including an interrupted one, so the same
        // DangerZone cannot be activated twice.
        UnityEngine.Object.Destroy(DangerZone.Value.gameObject);
    }
}
