using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;
using Enemy;
using Foe = Enemy.Enemy;

namespace ProtocolX14.Example
{
    public static partial class GameScene
    {
        private static readonly Dictionary<string, GameObject> EnemyPrefabs = new();
        private static InputActionAsset _enemyPrefabsOf;

        /// <summary>Issue 7 gives each enemy and the boss its node sequence (GameScene.Behaviour.cs).</summary>
        static partial void AddBehaviour(GameObject enemy, string kind);

        /// <summary>The encounter room's two enemies and the boss of the arena (a MockBoss that can die), joined to their areas; roots, as shots damage the Health on the hit root.</summary>
        private static void BuildEnemies()
        {
            Set(_encounterArea, "enemies", new List<Foe> {
                Object.Instantiate(EnemyPrefab("MeleeEnemy"), new Vector3(-3, 0, 25), Quaternion.identity).GetComponent<Foe>(),
                Object.Instantiate(EnemyPrefab("ShootingEnemy"), new Vector3(3, 0, 25), Quaternion.identity).GetComponent<Foe>() });
            var boss = EnemyBody<MockBoss>(Obj("Boss", new Vector3(42, 0, 42), null, EnemyLayer), "Boss", 200f);
            Add<MockBoss>(boss, ("ResetHealthOnDeath", false));
            Set(_bossArea, "boss", boss.GetComponent<Foe>());
            Set(_bossArea, "bossHealth", boss.GetComponent<Health>());
        }

        /// <summary>The enemy prefab of a kind the HUD names (DashingEnemy, MeleeEnemy, ShootingEnemy, RobotEnemy), one per scene build.</summary>
        internal static GameObject EnemyPrefab(string kind)
        {
            if (_enemyPrefabsOf != Actions) { EnemyPrefabs.Clear(); _enemyPrefabsOf = Actions; }
            if (EnemyPrefabs.TryGetValue(kind, out var cached)) return cached;
            return EnemyPrefabs[kind] = EnemyBody<Foe>(Prefab(kind, EnemyLayer), kind, 40f);
        }

        /// <summary>An enemy's parts: Health, a collider on its layer, a nav agent, a renderer and Enemy.</summary>
        private static GameObject EnemyBody<T>(GameObject go, string kind, float health) where T : Foe
        {
            Add<Health>(go, ("maxBaseHealth", health), ("maxBaseArmor", 0f));
            Add<CapsuleCollider>(go, ("center", Vector3.up), ("height", 2f));
            Add<NavMeshAgent>(go);
            Add<MeshRenderer>(go);
            Add<T>(go, ("enemyName", kind));
            AddBehaviour(go, kind);
            return go;
        }

        /// <summary>The effect an area plays where an enemy is about to appear.</summary>
        private static ParticleSystem SpawnVfx() => Add<ParticleSystem>(Prefab("EnemySpawnVFX"));
    }
}
