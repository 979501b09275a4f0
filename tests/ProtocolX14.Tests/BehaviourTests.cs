/*
 * Drives the example scene frame by frame and checks that each enemy's behaviour graph visits its
 * nodes in order, with the expected positions, facings, projectiles, zones and damage at each
 * step. Each test starts from Game.Playing(). It often kills the enemies it is not studying so
 * they cannot interfere, and places the player at a fixed spot. It then calls Until to step frames
 * until the watched agent's CurrentNode is a given node type. Because Until fails once its frame
 * budget runs out, the order of the Until calls is the order the graph must take. Anything
 * measured between two calls describes what happened while the earlier node ran.
 */
using System.Collections.Generic;
using System.Linq;
using ProtocolX14.Example;
using Unity.Behavior;
using UnityEngine;
using UnityEngine.AI;
using Weapons;
using Xunit;
using Foe = Enemy.Enemy;

namespace ProtocolX14.Tests
{
    /// <summary>The enemies' node sequences, run by their agents in the example's scene.</summary>
    public class BehaviourTests
    {
        /// <summary>
        /// Takes the first agent whose object name starts with the prefix, so suffixed names such
        /// as clones still match. First throws when nothing matches, and the search is unsorted, so
        /// with several matching agents which one comes back is not fixed.
        /// </summary>
        private static BehaviorGraphAgent Agent(string name) =>
            Object.FindObjectsByType<BehaviorGraphAgent>(FindObjectsSortMode.None).First(a => a.name.StartsWith(name));

        /// <summary>Runs frames until the agent's sequence is at a node of type T.</summary>
        private static void Until<T>(Game game, BehaviorGraphAgent agent, int frames = 1500) where T : Node
        {
            // Steps one frame at a time and stops as soon as the node matches, so no frame runs if
            // the agent is already there. After the budget (1500 frames by default) the assertion
            // below fails and reports the node the agent is really at.
            for (int i = 0; i < frames && agent.CurrentNode is not T; i++) game.Host.Frames(1);
            Assert.IsType<T>(agent.CurrentNode);
        }

        /// <summary>
        /// Drops the heights so an agent standing a little higher than the player is still measured
        /// by ground distance; for example (0,1,0) and (3,0,4) give 5.
        /// </summary>
        private static float Flat(Vector3 a, Vector3 b) => Vector3.Distance(new Vector3(a.x, 0, a.z), new Vector3(b.x, 0, b.z));
        /// <summary>
        /// Heading in degrees of the line from 'from' to 'to' around the vertical axis, measured
        /// from +z toward +x: a target straight along +x gives 90 and one along -z gives 180.
        /// </summary>
        private static float Yaw(Vector3 from, Vector3 to) => Mathf.Atan2(to.x - from.x, to.z - from.z) * Mathf.Rad2Deg;
        /// <summary>
        /// Read anew on every access, so each assertion sees the player's armour at that moment.
        /// </summary>
        private static float Armour => GameScene.Player.GetComponent<Health>().CurrentArmor;

        [Fact]
        public void ChasersAndMelee()
        {
            var game = Game.Playing();
            // The shooter is killed first so that only the melee enemy moves toward, and damages,
            // the player in this test.
            Agent("ShootingEnemy").GetComponent<Health>().TakeDamage(1000f);
            var melee = Agent("MeleeEnemy");
            Transform t = melee.transform, player = GameScene.Player.transform;
            player.position = new Vector3(0, 0, 22);

            // By the time it prepares its attack, the melee enemy must stand within 1.5 ground
            // units, have raised the alert flash and face the player within 5 degrees. The
            // player's armour must read exactly 88.
            Until<PrepareAttackAction>(game, melee);
            Assert.InRange(Flat(t.position, player.position), 0f, 1.5f);
            Assert.NotNull(GameObject.Find("AlertFlash"));
            Assert.InRange(Vector3.Angle(t.forward, player.position - t.position), 0f, 5f);
            Assert.Equal(88f, Armour);

            Until<AttackMeleeAction>(game, melee);
            // The facing is saved at the start of the attack, so the dot product below counts only
            // the lunge along that facing (6 to 8 units) and ignores sideways drift.
            Vector3 from = t.position, forward = t.forward;
            Until<AgentHasCooldownAction>(game, melee);
            Assert.InRange(Vector3.Dot(t.position - from, forward), 6f, 8f);
            from = t.position;
            // During the cooldown the enemy must not move at all for 50 frames.
            game.Host.Frames(50);
            Assert.Equal(from, t.position);

            Until<AgentRetreatsAction>(game, melee);
            // Distance when the retreat starts; by the time strafing begins it must have grown by
            // more than one unit.
            float near = Flat(t.position, player.position);
            Until<StrafeAction>(game, melee);
            Assert.True(Flat(t.position, player.position) > near + 1f);
            float yaw = Yaw(player.position, t.position);
            Until<ChaseUntilInRangeAction>(game, melee);
            // The strafe must carry the enemy more than 20 degrees around the player. DeltaAngle
            // wraps, so a move from 170 to -170 counts as 20 degrees, not 340.
            Assert.True(Mathf.Abs(Mathf.DeltaAngle(yaw, Yaw(player.position, t.position))) > 20f);

            // Moving the player to (31,0,0) and waiting puts the dashing enemy's sequence in play
            // for the rest of the test.
            player.position = new Vector3(31, 0, 0);
            game.Do("wait 1.1");
            var dasher = Agent("DashingEnemy");
            Until<ChaseUntilInRangeAction>(game, dasher);
            Until<DashingStateAction>(game, dasher);
            var nav = dasher.GetComponent<NavMeshAgent>();
            // The dash target must lie 9.7 to 10 units away and 44 to 46 degrees off the dasher's
            // facing, so the dash runs diagonally rather than straight ahead.
            Vector3 dash = nav.destination - dasher.transform.position;
            Assert.InRange(dash.magnitude, 9.7f, 10f);
            Assert.InRange(Vector3.Angle(dasher.transform.forward, dash), 44f, 46f);
            Until<AgentRotateInDirectionAction>(game, dasher);
            // Reaching the rotate node means the dash has ended within the NavMeshAgent's stopping
            // distance of its target.
            Assert.InRange(Flat(dasher.transform.position, nav.destination), 0f, nav.stoppingDistance);
            Quaternion turned = dasher.transform.rotation;
            Until<LookAtTagetAction>(game, dasher);
            // The turn between arriving and looking at the target is a quarter turn, 89 to 91
            // degrees.
            Assert.InRange(Quaternion.Angle(turned, dasher.transform.rotation), 89f, 91f);
            Until<PrepareAttackAction>(game, dasher);
            Assert.InRange(Vector3.Angle(dasher.transform.forward, player.position - dasher.transform.position), 0f, 5f);
        }

        [Fact]
        public void Shooters()
        {
            var game = Game.Playing();
            // Only the shooter is left, so the single enemy projectile found below must be its
            // shot.
            Agent("MeleeEnemy").GetComponent<Health>().TakeDamage(1000f);
            var shooter = Agent("ShootingEnemy");
            GameScene.Player.transform.position = new Vector3(0, 0, 22);

            Until<AttackAction>(game, shooter);
            // One frame after AttackAction starts, the projectile exists and has not yet travelled
            // far from the muzzle.
            game.Host.Frames(1);
            shooter.BlackboardReference.GetVariableValue("SpawnPoint", out GameObject spawnPoint);
            Transform muzzle = spawnPoint.transform;
            // Single throws on zero or on several matches, so this also checks that exactly one
            // shot was fired.
            var shot = Object.FindObjectsByType<BaseProjectile>(FindObjectsSortMode.None).Single(p => p.name == "Enemy Projectile(Clone)");
            // The shot must appear within 0.5 units of the SpawnPoint read from the blackboard and
            // face along its forward within 0.1 degrees.
            Assert.InRange(Vector3.Distance(shot.transform.position, muzzle.position), 0f, 0.5f);
            Assert.InRange(Vector3.Angle(shot.transform.forward, muzzle.forward), 0f, 0.1f);
            Assert.Contains("ShootingEnemy Shot", game.Show());

            // Thirty frames later the shot has hit and is gone. It took 8 of the player's 100
            // armour points, which shows as 92 in both the text and the bar fill.
            game.Host.Frames(30);
            string screen = game.Show();
            Assert.Contains("armour 92", screen);
            Assert.Contains("bar__fill 92%", screen);
            Assert.DoesNotContain(Object.FindObjectsByType<BaseProjectile>(FindObjectsSortMode.None), p => p.name == "Enemy Projectile(Clone)");
        }

        [Fact]
        public void Boss()
        {
            var game = Game.Playing();
            var boss = Agent("Boss");
            var player = GameScene.Player;
            // This spot is kept to check below that the root holds the player exactly in place.
            Vector3 outside = boss.transform.position + new Vector3(-2, 0, -16);
            player.transform.position = outside;
            // EnterCombat is called directly, so the boss starts its sequence without the arena
            // being walked into.
            boss.GetComponent<Foe>().EnterCombat();
            // Path point positions are collected once; the boss must stand on one of them within
            // 0.01 units when the long-range attack starts.
            var points = Object.FindObjectsByType<GameObject>(FindObjectsSortMode.None).Where(g => g.name == "BossPathPoint").Select(g => g.transform.position).ToList();

            Until<BossLongRangeAttackAction>(game, boss);
            Assert.Contains(points, p => Vector3.Distance(p, boss.transform.position) < 0.01f);
            var spawner = boss.GetComponentInChildren<BulletPatternSpawner>();
            Assert.True(spawner.enabled);
            // The start time of the barrage is taken here so the warning zone can be timed against
            // it below.
            float start = Time.time;
            game.Host.Frames(60);
            var rounds = Object.FindObjectsByType<BaseProjectile>(FindObjectsSortMode.None).Where(p => p.name == "Enemy Projectile(Clone)").ToList();
            // Sixty frames of barrage must leave 8 to 12 rounds alive, all at the spawner's height
            // to two decimals, so the pattern stays flat.
            Assert.InRange(rounds.Count, 8, 12);
            Assert.All(rounds, p => Assert.Equal(spawner.transform.position.y, p.transform.position.y, 2));

            Until<SpawnWarningZoneOnPlayerAction>(game, boss);
            // The warning zone must follow about 3 seconds (2.9 to 3.2) after the barrage began,
            // and the spawner must be switched off by then.
            Assert.InRange(Time.time - start, 2.9f, 3.2f);
            Assert.False(spawner.enabled);
            // A frame later the DangerZone clone sits exactly on the player, with its DamageSphere
            // still off until the activate node.
            game.Host.Frames(1);
            var zone = GameObject.Find("DangerZone(Clone)");
            Assert.Equal(player.transform.position, zone.transform.position);
            var sphere = zone.transform.Find("DamageSphere").GetComponent<SphereCollider>();
            Assert.False(sphere.enabled);

            Until<RootPlayerAction>(game, boss);
            // While rooted, holding a for half a second must leave the player exactly where the
            // boss fight began.
            game.Do("press a", "wait 0.5");
            Assert.Equal(outside, player.transform.position);

            Until<ActivateDangerZoneAction>(game, boss);
            Assert.True(sphere.enabled);
            var health = player.GetComponent<Health>();
            var hits = new List<float>();
            // Sums health and armour each frame while the zone is active. A drop of 10 or more in
            // one frame counts as a hit and records the time; a rise or a smaller drop is not
            // counted. For example, a total going from 200 to 185 records a hit.
            for (float total = health.CurrentHealth + health.CurrentArmor; boss.CurrentNode is ActivateDangerZoneAction; game.Host.Frames(1))
            {
                float now = health.CurrentHealth + health.CurrentArmor;
                if (total - now >= 10f) hits.Add(Time.time);
                total = now;
            }
            // The active zone must hit 3 or 4 times, with at least 0.49 seconds between
            // consecutive hits.
            Assert.InRange(hits.Count, 3, 4);
            Assert.All(hits.Zip(hits.Skip(1)), p => Assert.True(p.Second - p.First >= 0.49f));

            // The node right after the danger zone must already be the harm zone, placed on the
            // player, with the DangerZone clone gone.
            Assert.IsType<SpawnHarmozoneOnTargetAction>(boss.CurrentNode);
            Assert.Null(GameObject.Find("DangerZone(Clone)"));
            Assert.Equal(player.transform.position, GameObject.Find("HarmZone(Clone)").transform.position);
            // The a key is still held from the rooted step, so it is released before a fresh
            // press. The press must then carry the player more than 0.5 units toward -x of the
            // start spot, which shows the root has ended.
            game.Do("release a", "press a", "wait 0.3", "release a");
            Assert.True(player.transform.position.x < outside.x - 0.5f);
        }

        [Fact]
        public void Blackboard()
        {
            var game = Game.Playing();
            var melee = Agent("MeleeEnemy");
            var shooter = Agent("ShootingEnemy");
            Transform player = GameScene.Player.transform;
            Vector3 start = melee.transform.position;
            // Before combat is entered, a second of play must leave the melee enemy exactly where
            // it started.
            game.Do("wait 1");
            Assert.Equal(start, melee.transform.position);

            player.position = new Vector3(0, 0, -10);
            melee.GetComponent<Foe>().EnterCombat();
            game.Do("wait 0.5");
            Assert.Equal(start, melee.transform.position);
            // The blackboard's Distance must equal the full 3D distance from the start spot to the
            // player to three decimals, even though the enemy has not moved.
            Assert.True(melee.BlackboardReference.GetVariableValue("Distance", out float distance));
            Assert.Equal(Vector3.Distance(start, player.position), distance, 3);

            player.position = new Vector3(0, 0, 22);
            game.Do("wait 0.5");
            // With the player at (0,0,22), half a second must bring the enemy more than one ground
            // unit closer.
            Assert.True(Flat(melee.transform.position, player.position) < Flat(start, player.position) - 1f);

            Until<LookAtTagetAction>(game, shooter);
            // Moving the player to (0,0,5) while the shooter is looking at its target must send it
            // back to chasing within 30 frames, without it firing a shot.
            player.position = new Vector3(0, 0, 5);
            game.Host.Frames(30);
            Assert.IsType<ChaseUntilInRangeAction>(shooter.CurrentNode);
            Assert.DoesNotContain(Object.FindObjectsByType<BaseProjectile>(FindObjectsSortMode.None), p => p.name == "Enemy Projectile(Clone)");

            var boss = Agent("Boss");
            player.position = boss.transform.position + new Vector3(-2, 0, -16);
            // The boss loses 60% of its maximum health before its phase starts.
            boss.GetComponent<Health>().TakeDamage(boss.GetComponent<Health>().MaxHealth * 0.6f);
            game.Do("wait 1.2");
            // Kills every enemy not named Boss. It runs before the boss enters combat and again
            // during its sequence, so only the boss is left each time.
            void KillTheOthers() { foreach (var foe in Object.FindObjectsByType<Foe>(FindObjectsSortMode.None).Where(f => f.name != "Boss")) foe.GetComponent<Health>().TakeDamage(1000f); }
            KillTheOthers();
            GameScene.Player.GetComponent<Health>().FillHealthToMax();
            boss.GetComponent<Foe>().EnterCombat();
            Until<SpawnWarningZoneOnPlayerAction>(game, boss);
            var mark = GameObject.Find("PlayerMark").transform;
            // The PlayerMark must sit exactly on the player and match the player's rotation within
            // one degree.
            Assert.Equal(player.position, mark.position);
            Assert.InRange(Quaternion.Angle(player.rotation, mark.rotation), 0f, 1f);
            Until<SpawnWarningzoneOnTargetAction>(game, boss);
            Assert.Contains("Boss Roar", game.Show());
            // Exactly one AudioSource on the boss holds the Boss Roar clip, and its pitch must
            // stay within 0.95 to 1.05.
            Assert.InRange(boss.GetComponents<AudioSource>().Single(s => s.clip.name == "Boss Roar").pitch, 0.95f, 1.05f);
            Assert.True(boss.transform.Find("Hazard").gameObject.activeSelf);
            KillTheOthers();
            Until<DespawnDangerZoneAction>(game, boss);
            // GameObject.Find returns only active objects, so the clone must be destroyed or
            // inactive by now. The blackboard's WarningZone entry must still be set, under the
            // name WarningZone.
            Assert.Null(GameObject.Find("WarningZone(Clone)"));
            Assert.True(boss.BlackboardReference.GetVariableValue("WarningZone", out GameObject warning));
            Assert.Equal("WarningZone", warning.name);
        }

        [Fact]
        public void HarmZoneHitsOncePerIntervalWhileInsideAndAtOnceOnComingBack()
        {
            var game = Game.Playing();
            var hazard = Agent("Boss").transform.Find("Hazard").gameObject;
            // The Hazard child is switched on by hand and moved to (0,0,-6), with the player
            // placed 3 units beyond it along -z.
            hazard.SetActive(true);
            hazard.transform.position = new Vector3(0, 0, -6);
            Transform player = GameScene.Player.transform;
            player.position = hazard.transform.position + new Vector3(0, 0, -3);
            game.Host.Frames(1);
            // The first frame inside costs 5 armour (100 to 95), and 0.9 seconds more inside adds
            // no second hit.
            Assert.Equal(95f, Armour);
            game.Do("wait 0.9");
            Assert.Equal(95f, Armour);
            // Stepping 10 units out for two frames and back in must hit again at once, taking
            // armour from 95 to 90.
            player.position += new Vector3(0, 0, -10);
            game.Host.Frames(2);
            player.position += new Vector3(0, 0, 10);
            game.Host.Frames(1);
            Assert.Equal(90f, Armour);
        }
    }
}
