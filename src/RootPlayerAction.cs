/*
 * A behavior action that roots the player through PlayerController at start, but only when the
 * player stands within the harm zone's sphere radius. It then waits Duration seconds and releases
 * the root when the node ends. The rooted flag ensures the end hook undoes only a root this node
 * applied.
 */
using System;
using Unity.Behavior;
using UnityEngine;
using Unity.Properties;
using Action = Unity.Behavior.Action;

[Serializable, Unity.Properties.GeneratePropertyBag]
[Unity.Behavior.NodeDescription(name: "Root player", story: "[Agent] Roots [Player] inside [HarmZone] for [Duration] seconds", category: "Action", id: "397f71c91c4687143d4120c665e9f9bb")]
public partial class RootPlayerAction : Action
{
    [SerializeReference] public BlackboardVariable<GameObject> Agent;
    [SerializeReference] public BlackboardVariable<GameObject> Player;
    [SerializeReference] public BlackboardVariable<GameObject> HarmZone;
    [SerializeReference] public BlackboardVariable<float> Duration;

    private PlayerController _playerController;
    private float _elapsed;
    private bool _isRooted;

    protected override Status OnStart()
    {
        _playerController = Player.Value.GetComponent<PlayerController>();
        _elapsed = 0f;
        _isRooted = false;

        // Root only if the player is already inside the hazard at cast time.
        float harmZoneRadius = HarmZone.Value.GetComponent<SphereCollider>().radius * HarmZone.Value.transform.lossyScale.x;
        // The distance is measured in 3D, so a height gap between zone centre and player counts
        // against the radius.
        float distanceToPlayer = Vector3.Distance(HarmZone.Value.transform.position, Player.Value.transform.position);
        if (distanceToPlayer <= harmZoneRadius)
        {
            _playerController.SetPlayerRooted();   
            _isRooted = true;
        }
        return Status.Running;
    }

    protected override Status OnUpdate()
    {
        // Elapsed restarts at zero on each OnStart, so every run waits the full Duration before
        // succeeding.
        _elapsed += Time.deltaTime;

        if (_elapsed >= Duration) 
        {
            return Status.Success;
        }
        return Status.Running;
    }

    protected override void OnEnd()
    {
        // Only release what this action previously rooted.
        if (_isRooted)
        {
            _playerController.SetPlayerUnRooted();
        }
    }
}
