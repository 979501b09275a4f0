using System.Collections.Generic;
using Unity.Behavior;
using UnityEngine;
using UnityEngine.Events;
using VFX;
using Weapons;

namespace ProtocolX14.Example
{
    /// <summary>
    /// The enemies' behaviour graphs in their plainest form: each kind gets a BehaviorGraphAgent
    /// running a short sequence of the project's nodes on a blackboard that holds "Agent" (itself)
    /// and "Player" (InitializeBlackboard). Every sequence starts with IsInCombat, so an enemy
    /// waits until its area calls it into the fight.
    /// </summary>
    public static partial class GameScene
    {
        private static GameObject _enemyProjectile;
        private static UnityEngine.InputSystem.InputActionAsset _enemyProjectileOf;

        static partial void AddBehaviour(GameObject enemy, string kind)
        {
            var agent = Add<BehaviorGraphAgent>(enemy);
            Add<InitializeBlackboard>(enemy);
            agent.BlackboardReference.SetVariableValue("Agent", enemy);
            agent.Nodes = kind switch
            {
                "Boss" => BossNodes(enemy, agent.BlackboardReference),
                "ShootingEnemy" or "RobotEnemy" => ShooterNodes(enemy, agent.BlackboardReference, kind == "RobotEnemy"),
                _ => ChaserNodes(enemy, agent.BlackboardReference, kind == "DashingEnemy"),
            };
        }

        private static BlackboardVariable<T> V<T>(T value) => new(value);
        private static BlackboardVariable<GameObject> Var(string name) => new() { Name = name };

        /// <summary>
        /// Melee: chase until the strike zone (a trigger sphere whose TriggerRelay feeds MeleeAttack)
        /// reaches the player, face it, wind up with the alert pulse, lunge, cool down, back off and
        /// circle. The dashing kind dashes aside and turns before its wind-up instead.
        /// </summary>
        private static List<Node> ChaserNodes(GameObject enemy, BlackboardReference bb, bool dashing)
        {
            var zone = Obj("StrikeZone", enemy.transform.position, enemy.transform);
            zone.transform.localScale = Vector3.one * 3f;
            Add<SphereCollider>(zone, ("radius", 0.5f), ("isTrigger", true));
            var relay = Add<TriggerRelay>(zone, ("onTriggerEnter", new UnityEvent<Collider>()),
                ("onTriggerStay", new UnityEvent<Collider>()), ("onTriggerExit", new UnityEvent<Collider>()));
            Add<MeleeAttack>(enemy, ("mask", (LayerMask)(1 << PlayerLayer)), ("damage", dashing ? 8f : 12f), ("triggerRelay", relay));
            bb.SetVariableValue("Zone", zone);
            bb.SetVariableValue("Distance", 0f);
            Add<EnemyAlertPulse>(enemy, ("enemyRenderer", Add<MeshRenderer>(enemy)));

            var nodes = new List<Node>
            {
                new IsInCombatCondition(),
                new CalculateDistanceAction { Agents = Var("Agent"), Target = Var("Player") },
                new IsInDistanceCondition { CurrentDistance = new BlackboardVariable<float> { Name = "Distance" }, Distance = V(30f) },
                new SetAgentSpeedAction { Speed = V(dashing ? 5f : 3.5f) },
                new ChaseUntilInRangeAction { Target = Var("Player") },
            };
            if (dashing) nodes.AddRange(new Node[] { new DashingStateAction { Target = Var("Player"), Speed = V(12f) },
                new AgentRotateInDirectionAction { Degrees = V(90f) } });
            nodes.AddRange(new Node[]
            {
                new LookAtTagetAction { Agent = V(enemy.transform), Target = Var("Player"), Speed = V(10f) },
                new PrepareAttackAction { Seconds = V(0.5f) },
                new AttackMeleeAction { Target = Var("Player"), Ability = Var("Zone") },
                new AgentHasCooldownAction { Cooldown = V(1f) },
            });
            if (!dashing) nodes.AddRange(new Node[] { new AgentRetreatsAction { OutOfReach = V(3f) },
                new StrafeAction { Target = Var("Player"), StrafeDuration = 1.5f } });
            return nodes;
        }

        /// <summary>
        /// Shooter: close in to range, face the player and, while it is still within reach, fire one round of its gun from the muzzle
        /// with a pitched shot sound, cool down; the robot also circles between shots.
        /// </summary>
        private static List<Node> ShooterNodes(GameObject enemy, BlackboardReference bb, bool strafes)
        {
            var range = Obj("Range", enemy.transform.position, enemy.transform);
            range.transform.localScale = Vector3.one * 12f;
            Add<SphereCollider>(range, ("radius", 0.5f), ("enabled", false));
            bb.SetVariableValue("Zone", range);
            var gun = Obj("Gun", enemy.transform.position + new Vector3(0, 1, 0.6f), enemy.transform);
            Add<EnemyGunStandard>(gun, ("projectile", EnemyProjectile()));
            var shot = Add<AudioPitchManager>(gun, ("audioSource", Source(gun, Clip(enemy.name + " Shot", 0.2f))));
            bb.SetVariableValue("Ability", gun);
            bb.SetVariableValue("SpawnPoint", Obj("Muzzle", gun.transform.position + Vector3.forward * 0.4f, gun.transform));

            var nodes = new List<Node>
            {
                new IsInCombatCondition(),
                new SetAgentSpeedAction { Speed = V(3f) },
                new ChaseUntilInRangeAction { Target = Var("Player") },
                new LookAtTagetAction { Agent = V(enemy.transform), Target = Var("Player"), Speed = V(10f) },
                new IsInReachCondition { ReachDistance = V(10f) },
                new AttackAction { Target = Var("Player"), Damage = V(strafes ? 6f : 8f), Speed = V(15f) },
                new PlayAudioSourceAction { AudioManager = V(shot) },
                new AgentHasCooldownAction { Cooldown = V(1f) },
            };
            if (strafes) nodes.Add(new StrafeAction { Target = Var("Player"), StrafeDuration = 1f });
            return nodes;
        }

        /// <summary>The round the enemy guns fire: it hits the player's layer and obstacles.</summary>
        private static GameObject EnemyProjectile()
        {
            if (_enemyProjectileOf == Actions) return _enemyProjectile;
            _enemyProjectileOf = Actions;
            _enemyProjectile = Prefab("Enemy Projectile");
            _enemyProjectile.transform.localScale = Vector3.one * 0.2f;
            Add<BaseProjectile>(_enemyProjectile, ("hitLayers", (LayerMask)((1 << PlayerLayer) | (1 << ObstacleLayer))));
            Add<MeshRenderer>(_enemyProjectile);
            return _enemyProjectile;
        }

        /// <summary>
        /// The boss: walk to a path point, spin its bullet pattern, mark the player's spot with a
        /// warning zone that roots and then bursts, leave a harm zone on the player; from half health
        /// on, roar, raise the hazard around itself and mark the player once more, then drop it.
        /// </summary>
        private static List<Node> BossNodes(GameObject boss, BlackboardReference bb)
        {
            var shots = Obj("Shots", boss.transform.position + Vector3.up, boss.transform);
            var gun = Add<EnemyGunStandard>(shots, ("projectile", EnemyProjectile()), ("damage", 3f));
            Add<BulletPatternSpawner>(shots, ("_gun", gun), ("_radius", 2f), ("enabled", false));
            bb.SetVariableValue("Shots", shots);
            var path = new List<GameObject>();
            foreach (var p in new[] { new Vector3(-8, 0, -8), new Vector3(4, 0, -8), new Vector3(-2, 0, 4) })
                path.Add(Obj("BossPathPoint", boss.transform.position + p));
            bb.SetVariableValue("Path", path);
            bb.SetVariableValue<GameObject>("DangerZone", null);
            bb.SetVariableValue("Mark", Obj("PlayerMark", boss.transform.position));

            var danger = Prefab("DangerZone");
            Add<SphereCollider>(danger, ("radius", 0.1f), ("isTrigger", true));
            var sphere = Obj("DamageSphere", Vector3.zero, danger.transform);
            Add<SphereCollider>(sphere, ("radius", 0.1f), ("isTrigger", true));
            Add<HarmZone>(sphere, ("damage", 10f), ("damageInterval", 0.5f), ("affectedLayers", (LayerMask)(1 << PlayerLayer)));
            GameObject Vfx(string name) { var go = Obj(name, Vector3.zero, danger.transform); Add<ParticleSystem>(go); return go; }
            Add<BossHarmZoneController>(danger, ("_sphere", sphere), ("_vfxRing", Vfx("Ring")), ("_vfxSpinning", Vfx("Spinning")), ("_vfxGround", Vfx("Ground")));

            var harm = Prefab("HarmZone");
            Add<SphereCollider>(harm, ("radius", 0.1f), ("isTrigger", true));
            Add<HarmZone>(harm, ("damage", 5f), ("affectedLayers", (LayerMask)(1 << PlayerLayer)));
            var warning = Prefab("WarningZone");
            Add<MeshRenderer>(warning);
            bb.SetVariableValue("WarningZone", warning);
            var hazard = Obj("Hazard", boss.transform.position, boss.transform);
            Add<SphereCollider>(hazard, ("radius", 4f), ("isTrigger", true));
            Add<HarmZone>(hazard, ("damage", 5f), ("affectedLayers", (LayerMask)(1 << PlayerLayer)));
            hazard.SetActive(false);
            bb.SetVariableValue("Hazard", hazard);
            var roar = Add<AudioPitchManager>(boss, ("audioSource", Source(boss, Clip("Boss Roar", 1.5f))));

            return new List<Node>
            {
                new IsInCombatCondition(),
                new BossGoesToPathAction { Boss = Var("Agent") },
                new BossLongRangeAttackAction { Boss = Var("Agent"), Enables = V(true), RotationSpeed = V(90f), Timer = V(0.4f),
                    SpawnCount = V(4), Duration = V(3f) },
                new SetPlayerTransformAction { PlayerTransform = Var("Mark") },
                new SpawnWarningZoneOnPlayerAction { Prefab = V(danger), Player = Var("Mark"), Duration = V(1f) },
                new RootPlayerAction { HarmZone = Var("DangerZone"), Duration = V(1f) },
                new ActivateDangerZoneAction { Duration = V(1.5f) },
                new UnrootPlayerAction { Target = Var("Player") },
                new SpawnHarmozoneOnTargetAction { DangerZone = V(harm) },
                new CanTransitionToAnotherPhaseCondition { Boss = Var("Agent"), HPProcentThreshold = V(0.5f) },
                new PlayAudioSourceAction { AudioManager = V(roar) },
                new SpawnHarmZoneAction { Zone = Var("Hazard") },
                new SpawnWarningzoneOnTargetAction { DangerZone = Var("WarningZone") },
                new DespawnDangerZoneAction { Harmzone = Var("Hazard") },
            };
        }
    }
}
