using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Action = Unity.Behavior.Action; // The Unity.Behavior.NodeDescription attribute defines the name and story (in game concept) in the Behavior Graph editor.// Decorate the class with Serializable and GeneratePropertyBag attributes for property bag generation.

// The Unity.Behavior.NodeDescription attribute defines the name and story (in game concept) in the Behavior Graph editor.
[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Attack", story: "[Agent] attacks [Target] using [ability] from [SpawnPoint] with [damage] and [speed]", category: "Action", id: "4a2e7a3bbb7b119a20fe8187446a57b3")]
public partial class AttackAction : Action
{
    // Define behavior node properties and default values.
    // A property's default value is only applied when the this node is used in a graph instance.
    // Variables using the BlackboardVariable<T> type are exposed as ports on the node and can store
    // either graph instance variable values (read/write) or static values (read-only) from the node.
    // Use this type for properties you want to serialize with the node.
    [SerializeReference] public BlackboardVariable<GameObject> Agent;
    [SerializeReference] public BlackboardVariable<GameObject> Target;
    [SerializeReference] public BlackboardVariable<GameObject> Ability;
    [SerializeReference] public BlackboardVariable<GameObject> SpawnPoint;
    [SerializeReference] public BlackboardVariable<float> Damage;
    [SerializeReference] public BlackboardVariable<float> Speed;

    private EnemyGunStandard _gun;
    /// <summary>
    /// Fallback damage, used when the Damage port is not bound.
    /// </summary>
    private float _damage = 10f;
    /// <summary>
    /// Fallback projectile speed, used when the Speed port is not bound.
    /// </summary>
    private float _projectile_speed = 20f;

    // OnStart is called when the node is entered. The node has begun execution.
    protected override Status OnStart()
    {
        // Both the port and its value are tested, so a bound port with no GameObject fails here.
        if (Ability == null || Ability.Value == null)
        {
            return Status.Failure;
        }

        // The gun component must sit on the Ability object; without it, OnUpdate returns Failure.
        _gun = Ability.Value.GetComponent<EnemyGunStandard>();

        if (Damage != null)
        {
            _damage = Damage.Value;
        }

        if (Speed != null)
        {
            _projectile_speed = Speed.Value;
        }
        return Status.Running;
    }

    // OnUpdate is called each time the node is ticked until it returns Succeed or Failed.
    protected override Status OnUpdate()
    {
        
        if (_gun != null)
        {
            // Shots come from SpawnPoint when it is set, otherwise from the agent's own transform.
            Transform spawn = SpawnPoint?.Value != null ? SpawnPoint.Value.transform : Agent.Value.transform;
            // Fires exactly one shot per node run and then succeeds.
            _gun.Shoot(spawn.position, spawn.rotation, _damage, _projectile_speed);
            return Status.Success;
        }

        return Status.Failure;
    }

    // OnEnd is called when the node exits.
    protected override void OnEnd()
    {
    }
}
