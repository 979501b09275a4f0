using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;
using Action = Unity.Behavior.Action; // The Unity.Behavior.NodeDescription attribute defines the name and story (in game concept) in the Behavior Graph editor.

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "Boss long range attack", story: "[Boss] [enables] [shots] [rotationSpeed] [timer] [spawnCount] [duration]", category: "Action", id: "3caf3486bb3896eea4fb202319560eeb")]
public partial class BossLongRangeAttackAction : Action
{
    // Define behavior node properties and default values.
    // A property's default value is only applied when the this node is used in a graph instance.
    // Variables using the BlackboardVariable<T> type are exposed as ports on the node and can store
    // either graph instance variable values (read/write) or static values (read-only) from the node.
    // Use this type for properties you want to serialize with the node.
    [SerializeReference] public BlackboardVariable<GameObject> Boss;
    /// <summary>
    /// When false, the spawner is only switched off and the node succeeds at once.
    /// </summary>
    [SerializeReference] public BlackboardVariable<bool> Enables;
    [SerializeReference] public BlackboardVariable<GameObject> Shots;
    [SerializeReference] public BlackboardVariable<float> RotationSpeed;
    [SerializeReference] public BlackboardVariable<float> Timer;
    [SerializeReference] public BlackboardVariable<int> SpawnCount;
    [SerializeReference] public BlackboardVariable<float> Duration;
    
    // Cache any variables needed for the node's runtime logic
    private GameObject _shotsObject;
    private BulletPatternSpawner _bulletSpawner;

    private float _duration;
    private float _timer;
    
    // OnStart is called when the node is entered. The node has begun execution.
    protected override Status OnStart()
    {
        // Boss is checked only as a port and is not used after this.
        if (Shots.Value == null || Boss == null)
        {
            return Status.Failure;
        }
        _bulletSpawner = Shots.Value.GetComponent<BulletPatternSpawner>();
        
        // The implicit conversion reads the bool value.
        if (!Enables)
        {
            _bulletSpawner.enabled = false;
            return Status.Success;
        }
        
        _bulletSpawner.enabled = true;
        
        SetVariables();
        return Status.Running;
    }

    // OnUpdate is called each time the node is ticked until it returns Succeed or Failed.
    protected override Status OnUpdate()
    {
        _timer += Time.deltaTime;
        if (_timer >= _duration)
        {
            return Status.Success;
        }

        
        return Status.Running;
    }

    // OnEnd is called when the node exits.
    protected override void OnEnd()
    {
        // Also runs after the disable branch in OnStart, so the spawner is always left off when
        // the node exits; a failed OnStart may have cached none.
        if (_bulletSpawner != null) _bulletSpawner.enabled = false;
        Debug.Log("end");
    }

    private void SetVariables()
    {
        _bulletSpawner.SetRotationSpeed(RotationSpeed);
        _bulletSpawner.SetShootTimer(Timer);
        _bulletSpawner.SetSpawnCount(SpawnCount);
        // Attack length in seconds. For example, a Duration of 3 at 60 fps ends after about 180
        // ticks.
        _duration = Duration;
        // Reset here because only the enable branch counts time.
        _timer = 0;
    }
}
