using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;
using Foe = Enemy.Enemy;

namespace ProtocolX14.Example
{
    public static partial class GameScene
    {
        private static readonly Dictionary<string, GameObject> EnemyPrefabs = new();
        private static InputActionAsset _enemyPrefabsOf;

        /// <summary>Issue 7 gives each enemy and the boss its node sequence (GameScene.Behaviour.cs).</summary>
        static partial void AddBehaviour(GameObject enemy, string kind);

        private static void BuildEnemies()
        {
        }

        /// <summary>The enemy prefab of a kind the HUD names (DashingEnemy, MeleeEnemy, ShootingEnemy, RobotEnemy), one per scene build.</summary>
        internal static GameObject EnemyPrefab(string kind)
        {
            if (_enemyPrefabsOf != Actions) { EnemyPrefabs.Clear(); _enemyPrefabsOf = Actions; }
            if (EnemyPrefabs.TryGetValue(kind, out var cached)) return cached;
            return EnemyPrefabs[kind] = EnemyBody(Prefab(kind, EnemyLayer), kind, 40f);
        }

        /// <summary>An enemy's parts: Health, a collider on its layer, a nav agent, a renderer and Enemy.</summary>
        private static GameObject EnemyBody(GameObject go, string kind, float health)
        {
            Add<Health>(go, ("maxBaseHealth", health), ("maxBaseArmor", 0f));
            Add<CapsuleCollider>(go);
            Add<NavMeshAgent>(go);
            Add<MeshRenderer>(go);
            Add<Foe>(go, ("enemyName", kind));
            AddBehaviour(go, kind);
            return go;
        }
    }
}
