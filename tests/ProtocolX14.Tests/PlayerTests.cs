using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Enemy;
using Player;
using Player.PowerUps;
using ProtocolX14.Example;
using UI;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UIElements;
using Weapons;
using Xunit;

namespace ProtocolX14.Tests
{
    public class PlayerTests
    {
        private static Transform P => GameScene.Player.transform;
        private static Health PlayerHealth => GameScene.Player.GetComponent<Health>();
        private static Camera Cam => Camera.main;

        /// <summary>The typed command that puts the pointer over a point of the world.</summary>
        private static string PointAt(Vector3 world)
        {
            Vector3 s = Cam.WorldToScreenPoint(world);
            return string.Format(CultureInfo.InvariantCulture, "mouse {0:0} {1:0}", s.x, s.y);
        }

        /// <summary>A target with Health and a collider, on the given layer, ahead of the player.</summary>
        private static Health Target(Vector3 at, int layer = GameScene.EnemyLayer)
        {
            var go = new GameObject("Target") { layer = layer };
            go.transform.position = at;
            var health = go.AddComponent<Health>();
            go.AddComponent<BoxCollider>().size = new Vector3(2f, 4f, 2f);
            return health;
        }

        private static int Count(string name) =>
            Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Count(t => t.name == name);

        /// <summary>Where the camera sits when it follows the player unshaken: the isometric offset.</summary>
        private static Vector3 Followed(float distance = 12f) => P.position + Quaternion.Euler(45f, 45f, 0f) * new Vector3(0f, 0f, -distance);

        private static VisualElement Hud => Host.UiRoot();

        private static float StaminaShown(Game game)
        {
            var bar = Hud.Q("stamina-bar");
            return UIToolkitHost.IsShown(bar) ? bar.Q(className: "bar__fill").style.width.value.value : -1f;
        }

        [Fact]
        public void MoveAndAim()
        {
            var game = Game.Playing();
            game.Do("press w", "wait 1", "release w");
            Vector3 camForward = Vector3.ProjectOnPlane(Cam.transform.forward, Vector3.up).normalized;
            Assert.InRange(Vector3.Dot(P.position, camForward), 4.5f, 5.5f);
            Assert.InRange(Vector3.Cross(camForward, P.position).magnitude, 0f, 0.05f);
            Assert.Equal(0f, P.position.y);

            Vector3 aim = P.position + Cam.transform.right * 4f;
            game.Do(PointAt(aim), "wait 0.3");
            Assert.True(Vector3.Angle(P.forward, Vector3.ProjectOnPlane(aim - P.position, Vector3.up)) < 1f);

            Vector3 before = P.position;
            game.Do("tap escape", "press d", "wait 0.5", "release d");
            Assert.Contains("RESUME", game.Show());
            Assert.Equal(before, P.position);

            game.Do("click RESUME", "wait 0.2");
            GameScene.Player.GetComponent<PlayerController>().SetPlayerRooted();
            game.Do("press d", "wait 0.5", "release d");
            Assert.Equal(before.x, P.position.x, 3);
        }

        [Fact]
        public void Sprint()
        {
            var game = Game.Playing();
            var sprint = GameScene.Player.GetComponent<PlayerSprint>();
            Assert.Equal(-1f, StaminaShown(game));

            game.Do("press w", "press leftShift", "wait 1");
            Vector3 walked = P.position;
            Assert.InRange(walked.magnitude, 7.5f, 8.5f);
            Assert.InRange(StaminaShown(game), 70f, 80f);

            game.Do("release leftShift", "release w", "wait 3");
            Assert.Equal(sprint.MaxStamina, sprint.CurrentStamina);
            Assert.Equal(-1f, StaminaShown(game));

            CombatState.EnterCombat(CombatMode.Encounter);
            game.Do("press w", "press leftShift", "wait 1", "release w", "release leftShift");
            CombatState.ExitCombat(CombatMode.Encounter);
            Assert.InRange((P.position - walked).magnitude, 4.5f, 5.5f);
            Assert.Equal(-1f, StaminaShown(game));
        }

        [Fact]
        public void Shoot()
        {
            var game = Game.Playing();
            Health target = Target(new Vector3(0f, 0f, 8f));
            var seen = new HashSet<string>();
            int hits = 0;
            System.Action onHit = () => hits++;
            BaseProjectile.OnPlayerProjectileHit += onHit;
            game.Do(PointAt(new Vector3(0f, 0f, 8f)), "wait 0.3", "lmb down");
            Assert.Contains("Default Weapon Shot", game.Show());
            Texture2D plain = Cursor.current;
            for (int i = 0; i < 60; i++)
            {
                game.Host.Frames(1);
                foreach (var t in Object.FindObjectsByType<Transform>(FindObjectsSortMode.None)) seen.Add(t.name);
                if (Cursor.current != plain) seen.Add("hit cursor");
            }
            game.Do("lmb up", "wait 1");
            BaseProjectile.OnPlayerProjectileHit -= onHit;

            Assert.Equal(6, hits);   // shots at 0, 0.2, ... 1 s
            Assert.Equal(40f, target.CurrentArmor);
            Assert.Subset(seen, new HashSet<string> { "Impact(Clone)", "ImpactDecal(Clone)", "Muzzle Flash(Clone)", "hit cursor" });
            Assert.Same(plain, Cursor.current);
            Assert.Equal(0, Count("Player Projectile(Clone)"));

            var powerUps = GameScene.Player.GetComponent<PlayerPowerUpsController>();
            powerUps.ActivatePowerUp("DashingEnemy");
            game.Do("lmb down", "lmb up");
            Assert.Equal(2, Count("Player Projectile(Clone)"));
        }
    
        private static Vignette Vignette => GetProfileOverride<Vignette>();

        private static T GetProfileOverride<T>() where T : UnityEngine.Rendering.VolumeComponent
        {
            var effects = Object.FindFirstObjectByType<ScreenEffectsController>();
            var profile = (UnityEngine.Rendering.VolumeProfile)typeof(ScreenEffectsController)
                .GetField("volumeProfile", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(effects);
            profile.TryGet(out T component);
            return component;
        }

        private static bool Flashing(string bar, string variant) =>
            Hud.Q(bar).Q(className: "bar__flash-overlay").ClassListContains("bar__flash--" + variant);

        private static string[] Markers() => Hud.Query(className: "damage-direction__indicator--visible").ToList()
            .SelectMany(e => e.GetClasses()).Where(c => c.EndsWith("--top") || c.EndsWith("--bottom") || c.EndsWith("--left") || c.EndsWith("--right")).ToArray();

        /// <summary>Waits, frame by frame, until the player's health object reports a change.</summary>
        private static void WaitForHit(Game game)
        {
            float armour = PlayerHealth.CurrentArmor;
            for (int i = 0; i < 600 && PlayerHealth.CurrentArmor == armour; i++) game.Host.Frames(1);
        }

        [Fact]
        public void DamageAndHealing()
        {
            var game = Game.Playing();
            // The player steps into the debug turret's line of fire, just right of it.
            P.position = new Vector3(-39.6f, 0f, -21.5f);
            WaitForHit(game);
            game.Host.Frames(1);
            Assert.Contains("VisualElement.bar__fill 85%", game.Show());
            Assert.True(Flashing("health-bar", "damage") && Flashing("armor-bar", "damage"));
            Assert.Equal(new Color(0.8f, 0.1f, 0.05f, 1f), Vignette.color.value);
            Assert.NotEqual(Followed(), Cam.transform.position);
            Assert.Equal(new[] { "damage-direction__indicator--bottom" }, Markers());

            game.Do("wait 2");
            Assert.Empty(Markers());
            PlayerHealth.Repair(5f);
            game.Host.Frames(1);
            Assert.True(Flashing("armor-bar", "heal"));
            Assert.Equal(new Color(0f, 0.6f, 0.7f, 1f), Vignette.color.value);

            PlayerHealth.TakeDamage(170f);
            game.Do("wait 0.5");
            Assert.Contains("VisualElement.bar__fill 20%", game.Show());
            Assert.Equal(new Color(0.5f, 0f, 0f, 1f), Vignette.color.value);
            Assert.True(Vignette.intensity.value > 0.05f);
        }

        [Fact]
        public void ArmourRecharge()
        {
            var game = Game.Playing();
            P.position = new Vector3(-40f, 0f, -21.5f);
            WaitForHit(game);
            P.position = Vector3.zero;
            game.Do("wait 4.9");
            Assert.Equal(85f, PlayerHealth.CurrentArmor);
            bool barsFlashed = false;
            for (int i = 0; i < 120; i++)
            {
                game.Host.Frames(1);
                barsFlashed |= Flashing("armor-bar", "heal") || Flashing("health-bar", "heal");
            }
            Assert.False(barsFlashed);
            Assert.Equal(100f, PlayerHealth.CurrentArmor);
            Assert.Contains("VisualElement.bar__fill 100%", game.Show());
        }
    }
}
