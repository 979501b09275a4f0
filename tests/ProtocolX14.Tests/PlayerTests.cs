/*
 * Drives the playing scene through typed input commands and checks the player's movement, sprint,
 * shooting, damage feedback, armour recharge, camera, laser sight, flashlight and the health
 * logger. Each test starts from Game.Playing() and acts through game.Do strings or direct calls on
 * components. It then reads positions, component state, or the text that game.Show() renders for
 * the UI, screen and sounds. Helpers turn world points into pointer commands, spawn targets with
 * Health and a collider, count scene objects by name and compute where the following camera should
 * sit. Some tests set private fields by reflection to switch a mode or a flag before acting.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Enemy;
using Player;
using Player.PowerUps;
using ProtocolX14.Example;
using UnityEngine;
using UnityEngine.UIElements;
using Weapons;
using Xunit;

namespace ProtocolX14.Tests
{
    public class PlayerTests
    {
        private static Transform P => GameScene.Player.transform;
        private static Health PlayerHealth => GameScene.Player.GetComponent<Health>();
        private static UnityEngine.Camera Cam => UnityEngine.Camera.main;

        /// <summary>The typed command that puts the pointer over a point of the world.</summary>
        private static string PointAt(Vector3 world)
        {
            // The {0:0} format rounds each screen coordinate to a whole pixel, and
            // InvariantCulture keeps locale-specific separators out of the command text.
            Vector3 s = Cam.WorldToScreenPoint(world);
            return string.Format(CultureInfo.InvariantCulture, "mouse {0:0} {1:0}", s.x, s.y);
        }

        /// <summary>A target with Health and a collider, on the given layer, ahead of the player.</summary>
        private static Health Target(Vector3 at, int layer = GameScene.EnemyLayer)
        {
            // The 2×4×2 box stands on the given position so the player's projectiles can hit it;
            // the layer defaults to the enemy layer.
            var go = new GameObject("Target") { layer = layer };
            go.transform.position = at;
            var health = go.AddComponent<Health>();
            go.AddComponent<BoxCollider>().size = new Vector3(2f, 4f, 2f);
            return health;
        }

        /// <summary>
        /// Counts every Transform whose name matches exactly, so spawned copies must be named with
        /// their "(Clone)" suffix.
        /// </summary>
        private static int Count(string name) =>
            Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Count(t => t.name == name);

        /// <summary>Where the camera sits when it follows the player unshaken: the isometric offset.</summary>
        private static Vector3 Followed(float distance = 12f) => P.position + Quaternion.Euler(45f, 45f, 0f) * new Vector3(0f, 0f, -distance);

        private static VisualElement Hud => Host.UiRoot();

        /// <summary>
        /// Returns the stamina bar's fill width, read as a percentage by the asserts, or −1 when
        /// the bar is hidden, so one float assert covers both states.
        /// </summary>
        private static float StaminaShown()
        {
            var bar = Hud.Q("stamina-bar");
            return UIToolkitHost.IsShown(bar) ? bar.Q(className: "bar__fill").style.width.value.value : -1f;
        }

        [Fact]
        public void MoveAndAim()
        {
            var game = Game.Playing();
            // Holding W for 1 s should carry the player about 5 units along the camera's
            // ground-projected forward, with almost no sideways drift, and keep it at y = 0.
            game.Do("press w", "wait 1", "release w");
            Vector3 camForward = Vector3.ProjectOnPlane(Cam.transform.forward, Vector3.up).normalized;
            Assert.InRange(Vector3.Dot(P.position, camForward), 4.5f, 5.5f);
            Assert.InRange(Vector3.Cross(camForward, P.position).magnitude, 0f, 0.05f);
            Assert.Equal(0f, P.position.y);
            // Lifting the player 3 units checks that it is back at y = 0 a second later.
            P.position += Vector3.up * 3f;
            game.Do("wait 1");
            Assert.Equal(0f, P.position.y);

            // Aims 4 units to the camera's right; after 0.3 s the player must face that point
            // within 1° on the horizontal plane.
            Vector3 aim = P.position + Cam.transform.right * 4f;
            game.Do(PointAt(aim), "wait 0.3");
            Assert.True(Vector3.Angle(P.forward, Vector3.ProjectOnPlane(aim - P.position, Vector3.up)) < 1f);

            Vector3 before = P.position;
            // Movement keys are ignored while the pause menu or the deck map is open, so the
            // position must not change.
            game.Do("tap escape", "press d", "wait 0.5", "release d");
            Assert.Contains("RESUME", game.Show());
            Assert.Equal(before, P.position);

            game.Do("click RESUME", "tap m", "press d", "wait 0.5", "release d");
            Assert.Contains("DECK MAP", game.Show());
            Assert.Equal(before, P.position);

            game.Do("tap escape", "wait 0.2");
            var controller = GameScene.Player.GetComponent<PlayerController>();
            // Rooting blocks new movement and unrooting restores it.
            controller.SetPlayerRooted();
            game.Do("press d", "wait 0.5", "release d");
            Assert.Equal(before, P.position);
            controller.SetPlayerUnRooted();
            game.Do("press d", "wait 0.5", "release d");
            Assert.NotEqual(before, P.position);

            // Rooted while a direction is held steady: the player stops too.
            game.Do("press d", "wait 0.2");
            controller.SetPlayerRooted();
            // The reference is taken after rooting, so motion during the held key's first 0.2 s is
            // excluded.
            before = P.position;
            game.Do("wait 0.5", "release d");
            Assert.Equal(before, P.position);
        }

        [Fact]
        public void Sprint()
        {
            var game = Game.Playing();
            var sprint = GameScene.Player.GetComponent<PlayerSprint>();
            // Stamina is full at the start, so the bar is hidden.
            Assert.Equal(-1f, StaminaShown());

            // One second of sprint should cover about 8 units, against roughly 5 walking, and
            // drain the bar to 70–80 %.
            game.Do("press w", "press leftShift", "wait 1");
            Vector3 walked = P.position;
            Assert.InRange(walked.magnitude, 7.5f, 8.5f);
            Assert.InRange(StaminaShown(), 70f, 80f);

            // After 3 s of rest, stamina is full again and the bar hides.
            game.Do("release leftShift", "release w", "wait 3");
            Assert.Equal(sprint.MaxStamina, sprint.CurrentStamina);
            Assert.Equal(-1f, StaminaShown());

            // During an encounter Shift gives no extra speed: a further second covers only about 5
            // units and the bar stays hidden.
            CombatState.EnterCombat(CombatMode.Encounter);
            game.Do("press w", "press leftShift", "wait 1", "release w", "release leftShift");
            CombatState.ExitCombat(CombatMode.Encounter);
            Assert.InRange((P.position - walked).magnitude, 4.5f, 5.5f);
            Assert.Equal(-1f, StaminaShown());
        }

        [Fact]
        public void Shoot()
        {
            var game = Game.Playing();
            Health target = Target(new Vector3(0f, 0f, 8f));
            var seen = new HashSet<string>();
            int hits = 0;
            // The handler is kept in a variable so the same delegate can be removed from the
            // static event once firing ends.
            System.Action onHit = () => hits++;
            BaseProjectile.OnPlayerProjectileHit += onHit;
            game.Do(PointAt(new Vector3(0f, 0f, 8f)), "wait 0.3", "lmb down");
            Assert.Contains("Default Weapon Shot", game.Show());
            Texture2D plain = Cursor.current;
            // Object names and cursor changes are gathered frame by frame for 55 frames, because
            // impacts, decals, flashes and the hit cursor are short-lived and may be gone by the
            // end.
            for (int i = 0; i < 55; i++)
            {
                game.Host.Frames(1);
                foreach (var t in Object.FindObjectsByType<Transform>(FindObjectsSortMode.None)) seen.Add(t.name);
                if (Cursor.current != plain) seen.Add("hit cursor");
            }
            game.Do("lmb up", "wait 1");
            BaseProjectile.OnPlayerProjectileHit -= onHit;

            Assert.Equal(5, hits);   // shots at 0, 0.2, ... 0.8 s
            // Each hit takes 10 armour, as ProjectilesStopAtTheFirstTargetOrAtTheirRange shows, so
            // five hits leave 100 − 50 = 50.
            Assert.Equal(50f, target.CurrentArmor);
            Assert.Subset(seen, new HashSet<string> { "Impact(Clone)", "ImpactDecal(Clone)", "Muzzle Flash(Clone)", "hit cursor" });
            Assert.Same(plain, Cursor.current);
            // One second after the button is released, no projectile is left in flight.
            Assert.Equal(0, Count("Player Projectile(Clone)"));

            var powerUps = GameScene.Player.GetComponent<PlayerPowerUpsController>();
            // The DashingEnemy power-up fires two parallel projectiles, 0.8 units apart, per
            // click.
            powerUps.ActivatePowerUp("DashingEnemy");
            game.Do("lmb down", "lmb up");
            Assert.Equal(2, Count("Player Projectile(Clone)"));
            var twins = Object.FindObjectsByType<BaseProjectile>(FindObjectsSortMode.None).Select(b => b.transform).ToArray();
            Assert.Equal(0.8f, (twins[0].position - twins[1].position).magnitude, 3);
            Assert.Equal(twins[0].forward, twins[1].forward);

            // The MeleeEnemy power-up fires six projectiles 6° apart, from −15° to 15° around the
            // player's facing; the 1 s wait lets the two earlier shots disappear first, so the
            // count is exactly 6.
            powerUps.ActivatePowerUp("MeleeEnemy");
            game.Do("wait 1", "lmb down", "lmb up");
            Assert.Equal(6, Count("Player Projectile(Clone)"));
            var yaws = Object.FindObjectsByType<BaseProjectile>(FindObjectsSortMode.None)
                .Select(b => Mathf.Round(Vector3.SignedAngle(P.forward, b.transform.forward, Vector3.up))).OrderBy(a => a);
            Assert.Equal(new[] { -15f, -9f, -3f, 3f, 9f, 15f }, yaws);
        }
    
        /// <summary>Waits, frame by frame, until the player's health object reports a change.</summary>
        private static void WaitForHit(Game game)
        {
            // Polls for at most 600 frames and returns without failing if armour never changes,
            // leaving the following asserts to report it. Only CurrentArmor is compared, so a hit
            // that reaches health alone is not seen.
            float armour = PlayerHealth.CurrentArmor;
            for (int i = 0; i < 600 && PlayerHealth.CurrentArmor == armour; i++) game.Host.Frames(1);
        }

        [Fact]
        public void DamageAndHealing()
        {
            var game = Game.Playing();
            // The player steps into the debug turret's line of fire, just right of it.
            P.position = new Vector3(-39.6f, 0f, -21.5f);
            // One more frame passes after the armour change before the snapshot is read.
            WaitForHit(game);
            game.Host.Frames(1);
            string shown = game.Show();
            // The two bar fills read 100 % and 85 %, each with a red damage flash.
            Assert.Contains("VisualElement.bar__fill 100%\nVisualElement.bar__flash-overlay.bar__flash--damage (shape #FF3B30)\n" +
                "VisualElement.bar__fill 85%\nVisualElement.bar__flash-overlay.bar__flash--damage (shape #FF3B30)", shown);
            Assert.Contains("damage-direction__indicator--bottom.damage-direction__indicator--visible (shape", shown);
            Assert.Matches(@"screen: vignette 0\.1\d #CC1A0D", shown);
            Assert.Contains("sounds: Player Hurt", shown);
            // A hit shakes the camera, so it is off its followed position.
            Assert.NotEqual(Followed(), Cam.transform.position);

            // After 2 s the direction indicator is gone. Repairing 5 then moves the fill from 85 %
            // to 90 %, with a green heal flash and a cyan vignette.
            game.Do("wait 2");
            Assert.DoesNotContain("damage-direction", game.Show());
            PlayerHealth.Repair(5f);
            game.Host.Frames(1);
            shown = game.Show();
            Assert.Contains("bar__fill 90%\nVisualElement.bar__flash-overlay.bar__flash--heal (shape #34E0B0)", shown);
            Assert.Matches(@"screen: vignette 0\.1\d #0099B2", shown);

            // A 170-point hit brings the fill to 20 % with a dark red vignette that has not faded
            // to zero half a second later.
            PlayerHealth.TakeDamage(170f);
            game.Do("wait 0.5");
            shown = game.Show();
            Assert.Contains("VisualElement.bar__fill 20%", shown);
            Assert.Matches(@"screen: vignette 0\.\d+ #800000", shown);
            Assert.DoesNotContain("vignette 0.00", shown);
        }

        [Fact]
        public void ArmourRecharge()
        {
            var game = Game.Playing();
            // Same turret spot as in DamageAndHealing; moving back to the origin after the first
            // hit keeps further shots off the player.
            P.position = new Vector3(-40f, 0f, -21.5f);
            WaitForHit(game);
            P.position = Vector3.zero;
            // At 4.9 s after the hit, armour still reads 85. The next 120 frames must show the
            // recharge tint but no heal flash, and end with both fills at 100 % and armour at 100.
            game.Do("wait 4.9");
            Assert.Contains("armour 85", game.Show());
            var shown = new List<string>();
            for (int i = 0; i < 120; i++)
            {
                game.Host.Frames(1);
                shown.Add(game.Show());
            }
            Assert.Contains(shown, s => s.Contains("#0099B2"));
            Assert.DoesNotContain(shown, s => s.Contains("bar__flash--heal"));
            Assert.Contains("VisualElement.bar__fill 100%\nVisualElement.bar__fill 100%", shown.Last());
            Assert.Contains("armour 100", shown.Last());
        }

        [Fact]
        public void Camera()
        {
            var game = Game.Playing();
            game.Do("press d", "wait 0.5", "release d");
            // After moving, the camera sits exactly at the 12-unit isometric offset and looks
            // straight at the player.
            Assert.True((Followed() - Cam.transform.position).magnitude < 0.001f);
            Assert.True(Vector3.Angle(Cam.transform.forward, P.position - Cam.transform.position) < 0.1f);

            // Fortify (the Bulwark power-up, held on Space) zooms out by 4 at 5 units a second.
            GameScene.Player.GetComponent<PlayerPowerUpsController>().ActivatePowerUp("ShootingEnemy");
            // At 5 units a second, 0.4 s reaches about 14 units and 0.9 s the full 16.
            game.Do("press space", "wait 0.4");
            Assert.True((Followed(14f) - Cam.transform.position).magnitude < 0.2f);
            game.Do("wait 0.5");
            Assert.True((Followed(16f) - Cam.transform.position).magnitude < 0.001f);
            game.Do("release space", "wait 1");
            Assert.True((Followed() - Cam.transform.position).magnitude < 0.001f);
            // SetZoomOffset(4, 40) also reaches 16 units within 0.1 s, and it stays in effect for
            // the shake check below.
            CameraManager.SetZoomOffset(4f, 40f);
            game.Do("wait 0.1");
            Assert.True((Followed(16f) - Cam.transform.position).magnitude < 0.001f);

            // The shake moves the camera off its place at 0.1 s and is over by 0.3 s.
            Object.FindFirstObjectByType<CameraController>().Shake(0.5f, 0.2f);
            game.Do("wait 0.1");
            Assert.True((Followed(16f) - Cam.transform.position).magnitude > 0.001f);
            game.Do("wait 0.2");
            Assert.True((Followed(16f) - Cam.transform.position).magnitude < 0.001f);
        }

        [Fact]
        public void LaserSightAndFlashlight()
        {
            var game = Game.Playing();
            var laser = GameScene.Player.GetComponent<LineRenderer>();
            Transform hands = P.Find("Hands");
            // Aiming at (−10, 0, 0) with nothing in the way, the beam runs from the hands to 15
            // units along their forward.
            game.Do(PointAt(new Vector3(-10f, 0f, 0f)), "wait 0.3");
            Assert.True(laser.enabled);
            Assert.Equal(hands.position, laser.GetPosition(0));
            Assert.Equal(hands.position + hands.forward * 15f, laser.GetPosition(1));

            // The wall spans x from −5.5 to −4.5, so the beam must end at its near face, x = −4.5.
            var wall = new GameObject("Wall") { layer = GameScene.ObstacleLayer };
            wall.transform.position = new Vector3(-5f, 1f, 0f);
            wall.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 4f);
            game.Do("wait 0.1");
            Assert.Equal(-4.5f, laser.GetPosition(1).x, 3);

            // The beam is off while paused and back on after resuming.
            game.Do("tap escape");
            Assert.False(laser.enabled);
            game.Do("click RESUME", "wait 0.1");
            Assert.True(laser.enabled);

            var light = P.Find("Flashlight").GetComponent<Light>();
            // Samples the light for 60 frames, checks that the mean stays near 5, and returns the
            // summed frame-to-frame change as a measure of flicker.
            float Flicker()
            {
                var seen = new List<float>();
                for (int i = 0; i < 60; i++) { game.Host.Frames(1); seen.Add(light.intensity); }
                Assert.InRange(seen.Average(), 4.5f, 5.5f);
                return seen.Zip(seen.Skip(1), (a, b) => Mathf.Abs(b - a)).Sum();
            }
            float calm = Flicker();
            Assert.True(calm > 0f);
            // After a 175-point hit, the flicker must exceed four times the calm amount.
            PlayerHealth.TakeDamage(175f);
            Assert.True(Flicker() > 4f * calm);

            // Holding the right button brightens the light to 6.5–8.5 and tints it cyan; releasing
            // it restores white.
            game.Do("rmb down", "wait 0.1");
            Assert.InRange(light.intensity, 6.5f, 8.5f);
            Assert.Equal(new Color(0.6f, 1f, 1f), light.color);
            game.Do("rmb up", "wait 0.1");
            Assert.Equal(Color.white, light.color);
        }

        [Fact]
        public void HealthLoggerAndAutoGun()
        {
            var game = Game.Playing();
            // Lines from the logger on the scene's Training Dummy begin with its quoted name, and
            // each change logs two lines: armour first, then health.
            string[] Logged() => game.Log.ToString().Split('\n').Where(l => l.StartsWith("[\"Training Dummy\"")).ToArray();
            // Waits up to 600 frames for the first turret hit, which takes armour from 50 to 35.
            for (int i = 0; i < 600 && Logged().Length == 0; i++) game.Host.Frames(1);
            Assert.Equal(new[] { "[\"Training Dummy\" armor]: 35/50", "[\"Training Dummy\" health]: 1000/1000" }, Logged());
            // The turret fires every 5 s.
            game.Do("wait 4.9");
            Assert.Equal(2, Logged().Length);
            game.Do("wait 0.2");
            Assert.Equal(new[] { "[\"Training Dummy\" armor]: 20/50", "[\"Training Dummy\" health]: 1000/1000" }, Logged().Skip(2));

            // With its flag off the logger stays quiet, and the object it sits on goes on.
            var quiet = new GameObject("Quiet Dummy");
            var health = quiet.AddComponent<Health>();
            // The private flag is cleared by reflection right after AddComponent, and one frame
            // passes before damage is dealt.
            typeof(HealthChangeLogger).GetField("showHealthDebugLogs", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(quiet.AddComponent<HealthChangeLogger>(), false);
            game.Host.Frames(1);
            health.TakeDamage(10f);
            Assert.True(quiet.activeSelf);
            Assert.DoesNotContain("Quiet Dummy", game.Log.ToString());
        }

        // ---- the rules the jobs rest on ----

        [Theory]
        [InlineData(RechargeMode.Burst, 100f)]
        [InlineData(RechargeMode.Gradual, 75f)]
        [InlineData(RechargeMode.Accelerating, 79.2f)]
        public void ArmourRefillsInItsModeFiveSecondsAfterTheLastHit(RechargeMode mode, float afterOneSecond)
        {
            // The private recharge mode is set by reflection before any damage, so the component
            // applies it from the first hit.
            var game = Game.Playing();
            typeof(ArmorRecharge).GetField("_rechargeMode", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(GameScene.Player.GetComponent<ArmorRecharge>(), mode);
            // Two 20-point hits 3 s apart leave armour at 60, and the second hit restarts the 5 s
            // delay, so nothing refills by 4.9 s. One second into the refill, Burst is back at
            // 100, Gradual at 75 and Accelerating at 79.2, within −1 to +0.5.
            PlayerHealth.TakeDamage(20f);
            game.Do("wait 3");
            PlayerHealth.TakeDamage(20f);
            game.Do("wait 4.9");
            Assert.Equal(60f, PlayerHealth.CurrentArmor);
            game.Do("wait 1.1");
            Assert.InRange(PlayerHealth.CurrentArmor, afterOneSecond - 1f, afterOneSecond + 0.5f);
        }

        [Fact]
        public void SprintStopsWhenStaminaRunsOutAndRestartsOnceItRegainsTheMinimum()
        {
            var game = Game.Playing();
            var sprint = GameScene.Player.GetComponent<PlayerSprint>();
            P.position = new Vector3(-100f, 0f, -100f);   // open ground, away from the rooms' combat areas
            // Sprinting for 4.1 s empties stamina and stops the sprint even with Shift still held.
            // It has not restarted 1.2 s later but has by 1.6 s, so the minimum is regained in
            // between.
            game.Do("press w", "press leftShift", "wait 4.1");
            Assert.False(sprint.IsSprinting);
            Assert.Equal(0f, sprint.CurrentStamina);
            game.Do("wait 1.2");
            Assert.False(sprint.IsSprinting);
            game.Do("wait 0.4");
            Assert.True(sprint.IsSprinting);
        }

        [Fact]
        public void ProjectilesStopAtTheFirstTargetOrAtTheirRange()
        {
            var game = Game.Playing();
            // Two targets on one line: the single shot must hit only the nearer one, taking 10
            // armour.
            Health near = Target(new Vector3(0f, 0f, 6f)), far = Target(new Vector3(0f, 0f, 10f));
            game.Do(PointAt(new Vector3(0f, 0f, 6f)), "wait 0.3", "lmb down", "lmb up", "wait 1");
            Assert.Equal(90f, near.CurrentArmor);
            Assert.Equal(100f, far.CurrentArmor);

            Object.Destroy(near.gameObject);
            Object.Destroy(far.gameObject);
            // With nothing to hit, the projectile still exists 0.5 s after firing and is gone by
            // 0.7 s, so its range runs out in between.
            game.Do("lmb down", "lmb up", "wait 0.5");
            Assert.Equal(1, Count("Player Projectile(Clone)"));
            game.Do("wait 0.2");
            Assert.Equal(0, Count("Player Projectile(Clone)"));
        }
    }
}
