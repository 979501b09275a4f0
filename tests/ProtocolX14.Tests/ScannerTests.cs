/*
 * Exercises the scanner and what a completed scan grants: the scan's UI, sounds and progress, the
 * power-up and weapon it gives, each ability it unlocks, the scanner and power-up bonuses, and
 * bullet time under the menus. Foe places a test enemy with a collider near the player and sets
 * its private name, which power-up entries are matched against. Gain aims up-screen and holds the
 * scan for 3 s until it completes, then removes the enemy. Bar and Tint read the UI snapshot and
 * the vignette back as numbers, so rates and colours can be compared.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Player;
using Player.Abilities;
using Player.Weapons;
using ProtocolX14.Example;
using UI;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using VFX;
using Xunit;
using PowerUpEntry = Player.PowerUps.PowerUp;

namespace ProtocolX14.Tests
{
    public class ScannerTests
    {
        /// <summary>An enemy that counts its completed scans.</summary>
        private class Scanned : Enemy.Enemy
        {
            /// <summary>
            /// Counts OnScanCompleted calls; Scan expects exactly one after a full uninterrupted
            /// hold.
            /// </summary>
            public int Scans;
            public override void OnScanCompleted() => Scans++;
        }

        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private static Transform Player => GameScene.Player.transform;

        /// <summary>An enemy of that name on the enemy layer, up-screen (north-east) of the player by default.</summary>
        private static Scanned Foe(string name, float x = 2.5f, float z = 2.5f)
        {
            // The collider is 1×2×1 and centred one unit up, so it stands from y = 0 to 2.
            var go = new GameObject(name) { layer = GameScene.EnemyLayer };
            go.transform.position = Player.position + new Vector3(x, 0f, z);
            var box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(1f, 2f, 1f);
            box.center = Vector3.up;
            var foe = go.AddComponent<Scanned>();
            // enemyName is private, so reflection sets it; a power-up entry's sourceEnemyName is
            // matched against this name.
            typeof(Enemy.Enemy).GetField("enemyName", Private).SetValue(foe, name);
            return foe;
        }

        /// <summary>Aims up-screen and holds the scan on an enemy of that name until it completes.</summary>
        private static Game Gain(Game game, string enemy)
        {
            var foe = Foe(enemy);
            // Screen point 960, 800 is up-screen of the player, where Foe places the enemy, and a
            // 3 s hold completes the scan at that distance.
            game.Do("mouse 960 800", "rmb down", "wait 3", "rmb up");
            Object.Destroy(foe.gameObject);
            return game;
        }

        /// <summary>
        /// Takes the first percentage that follows the quoted label; when the label is absent the
        /// group is empty and float.Parse throws, so a missing bar fails the test.
        /// </summary>
        private static float Bar(string shown, string label) =>
            float.Parse(Regex.Match(shown, $"\"{label}\"\\s+VisualElement.bar__fill ([\\d.]+)%").Groups[1].Value, CultureInfo.InvariantCulture);

        private static float Total(Health h) => h.CurrentHealth + h.CurrentArmor;

        /// <summary>The screen's vignette tint.</summary>
        private static Color Tint()
        {
            // Reads the private volume profile and its Vignette override; the colour tells bullet
            // time's blue tint from the dash's red.
            var effects = Object.FindFirstObjectByType<ScreenEffectsController>();
            ((VolumeProfile)typeof(ScreenEffectsController).GetField("volumeProfile", Private).GetValue(effects)).TryGet(out Vignette vignette);
            return vignette.color.value;
        }

        [Fact]
        public void Scan()
        {
            var game = Game.Playing();
            var foe = Foe("MeleeEnemy");
            Enemy.Enemy scanned = null;
            bool success = false;
            var scanner = GameScene.Player.GetComponentInChildren<Scanner>();
            // The handlers record the scanned enemy and whether the success sound is playing at
            // completion.
            scanner.EnemyScanned += (_, e) => scanned = e.EnemyController;
            scanner.OnScanCompleted += () => success = AudioSource.Playing().Contains("Scan Success");
            var sweep = GameScene.Player.GetComponentInChildren<ScannerSweepVFX>().GetComponent<LineRenderer>();

            // At 0.5 s and 1 s of holding, the SCANNING bar must be above zero and rising, with
            // the sweep line, pulse ring and progress sound active and the sound's pitch moved off
            // 1.
            game.Do("mouse 960 800", "rmb down", "wait 0.5");
            float early = Bar(game.Show(), "SCANNING");
            game.Do("wait 0.5");
            string shown = game.Show();
            Assert.True(early > 0f && Bar(shown, "SCANNING") > early);
            Assert.True(sweep.enabled);
            Assert.NotNull(GameObject.Find("Scan Pulse Ring(Clone)"));
            Assert.Contains("Scan Progress", shown);
            var progress = System.Array.Find(GameScene.Player.GetComponentsInChildren<AudioSource>(), s => s.clip.name == "Scan Progress");
            Assert.NotEqual(1f, progress.pitch);

            game.Do("rmb up");
            Assert.DoesNotContain("SCANNING", game.Show());
            // Progress held when the scan stops runs down.
            var tracker = GameScene.Player.GetComponentInChildren<ScanProgressTracker>();
            Assert.True(tracker.GetProgress(foe) > 0f);
            // After 1.5 s the decay has reached exactly zero.
            game.Do("wait 1.5");
            Assert.Equal(0f, tracker.GetProgress(foe));
            // Firing while the right button is held suppresses scanning: no bar and no sweep line.
            game.Do("rmb down", "lmb down");
            Assert.DoesNotContain("SCANNING", game.Show());
            Assert.False(sweep.enabled);

            // A fresh 3 s hold completes the scan once, fires both events while the success sound
            // plays, and shows the POWER-UP banner.
            game.Do("lmb up", "rmb up", "rmb down", "wait 3");
            shown = game.Show();
            Assert.Equal(1, foe.Scans);
            Assert.Same(foe, scanned);
            Assert.True(success);
            Assert.DoesNotContain("SCANNING", shown);
            Assert.Contains("POWER-UP", shown);
        }

        [Fact]
        public void PowerUp()
        {
            var game = Gain(Game.Playing(), "DashingEnemy");
            var equipment = GameScene.Player.GetComponent<PlayerEquipment>();
            string shown = game.Show();
            Assert.Contains("\"POWER-UP: TWIN BLASTER\"", shown);
            // The timer reads 19 or 20 s, depending on how the remaining seconds round when the
            // snapshot is taken.
            Assert.Matches("powerup-timer \"(19|20)s\"", shown);
            Assert.Contains("\"SP\"", shown);
            Assert.Contains("\"Ability acquired: Dash\"", shown);
            Assert.Contains("equip-switch__name \"TWIN BLASTER\"", shown);
            Assert.IsType<DoubleWeapon>(equipment.CurrentWeapon);

            // After 20 s the banner, SP bar and twin weapon are gone and the pistol is back.
            game.Do("wait 20");
            shown = game.Show();
            Assert.DoesNotContain("POWER-UP", shown);
            Assert.DoesNotContain("\"SP\"", shown);
            Assert.Contains("equip-switch__name \"Pistol\"", shown);
            Assert.IsType<DefaultWeapon>(equipment.CurrentWeapon);

            // No entry has Drone as its source, so an error is logged and the weapon stays the
            // default.
            Gain(game, "Drone");
            Assert.Contains("[Error] Power up from enemy \"Drone\" not found", game.Log.ToString());
            Assert.DoesNotContain("POWER-UP", game.Show());
            Assert.IsType<DefaultWeapon>(equipment.CurrentWeapon);

            // A power-up that comes without an ability is taken and runs out like the others.
            var powerUps = (List<PowerUpEntry>)typeof(PlayerPowerUpsController).GetField("powerUps", Private).GetValue(GameScene.Player.GetComponent<PlayerPowerUpsController>());
            // The private list gains a 5 s entry with no ability that reuses the first entry's
            // weapon, which the asserts expect to be a DoubleWeapon.
            powerUps.Add(new PowerUpEntry { sourceEnemyName = "Drone", displayName = "Drone Gun", weapon = powerUps[0].weapon, durationInSeconds = 5f });
            Gain(game, "Drone");
            Assert.Contains("\"POWER-UP: DRONE GUN\"", game.Show());
            Assert.IsType<DoubleWeapon>(equipment.CurrentWeapon);
            game.Do("wait 5");
            Assert.DoesNotContain("POWER-UP", game.Show());
            Assert.IsType<DefaultWeapon>(equipment.CurrentWeapon);
        }

        [Fact]
        public void Abilities()
        {
            var game = Gain(Game.Playing(), "MeleeEnemy");
            var health = GameScene.Player.GetComponent<Health>();
            var camera = GameObject.Find("Main Camera").transform;

            // Bullet time: half speed for 2 s of real time under a blue tint, then its cooldown; the SP bar shows readiness.
            Assert.Equal(100f, Bar(game.Show(), "SP"));
            // Bullet time sets timeScale to 0.5. After 2.1 s it is back to 1 with the SP bar under
            // 10 %, and 3 s later the bar is full again.
            game.Do("tap space", "wait 0.5");
            Assert.Equal(0.5f, Time.timeScale);
            Assert.True(Tint().b > 0.6f && Tint().r < 0.1f);
            game.Do("wait 1.6");
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Bar(game.Show(), "SP") < 10f);
            game.Do("wait 3");
            Assert.Equal(100f, Bar(game.Show(), "SP"));

            // Fortify, held: half speed, +50% damage on the cannon, 30% toughness, camera pulled out.
            Gain(game, "ShootingEnemy");
            var target = Foe("Target").GetComponent<Health>();
            // The fortified shot removes 30 from the target's total and the plain one 20 (170 →
            // 150), so fortify adds half. A 10-point hit costs the player 7 while fortified (→
            // 193) and the full 10 afterwards (→ 183).
            game.Do("press space", "wait 1", "lmb down", "lmb up", "wait 0.5");
            Assert.Equal(170f, Total(target));
            health.TakeDamage(10f);
            Assert.Equal(193f, Total(health));
            // While fortified, the camera stays about 16 units from the player and walking drops
            // to about 2.5 units in 1 s, half the usual 5.
            Assert.InRange((camera.position - Player.position).magnitude, 15.5f, 16.5f);
            Vector3 start = Player.position;
            game.Do("press s", "wait 1", "release s");
            Assert.InRange((Player.position - start).magnitude, 2.3f, 2.7f);
            game.Do("release space", "lmb down", "lmb up", "wait 0.5");
            Assert.Equal(150f, Total(target));
            health.TakeDamage(10f);
            Assert.Equal(183f, Total(health));

            // Dash: invincible, a burst of speed and the dash tint, for 0.2 s of real time.
            Object.Destroy(target.gameObject);
            Gain(game, "DashingEnemy");
            game.Do("press w", "wait 0.5");
            start = Player.position;
            // Mid-dash the vignette turns red and a 10-point hit leaves the total at 183. Over the
            // 0.2 s the player covers 1.6–2.2 units, against about 1 unit walking.
            game.Do("press space", "wait 0.1");
            Assert.True(Tint().r > 0.5f);
            health.TakeDamage(10f);
            Assert.Equal(183f, Total(health));
            game.Do("wait 0.1", "release space", "release w");
            Assert.InRange((Player.position - start).magnitude, 1.6f, 2.2f);

            // Electric sphere: 10 damage at once and each second of its 2 s to Health in its radius.
            Gain(game, "RobotEnemy");
            // A target 1 unit off on each axis is within the sphere's reach; the test expects 10
            // damage on activation, a total of 180 after 3 s, and an SP bar already refilling.
            target = Foe("Target", 1f, 1f).GetComponent<Health>();
            game.Do("wait 0.1", "tap space");
            Assert.Equal(190f, Total(target));
            game.Do("wait 3");
            Assert.Equal(180f, Total(target));
            Assert.True(Bar(game.Show(), "SP") > 0f);
        }

        [Fact]
        public void ScannerAndPowerUpBonuses()
        {
            var game = Game.Playing();
            // At (4.5, 4.5), about 6.4 units away, the enemy stays unscanned until the distance
            // bonus is added.
            Foe("MeleeEnemy", 4.5f, 4.5f);
            game.Do("mouse 960 800", "rmb down", "wait 0.5");
            Assert.Equal(0f, Bar(game.Show(), "SCANNING"));

            PlayerManager.AddScannerDistanceBonus(1f);
            game.Do("wait 0.5");
            float plain = Bar(game.Show(), "SCANNING");
            // A strength bonus of 1 should roughly double the rate: the gain over the next 0.5 s
            // must be 1.8 to 2.2 times the previous half-second's.
            PlayerManager.AddScannerStrengthBonus(1f);
            game.Do("wait 0.5");
            Assert.InRange(Bar(game.Show(), "SCANNING") - plain, 1.8f * plain, 2.2f * plain);

            // The scan completes during the 2 s wait, and with a 0.5 power-up bonus the timer
            // reads 29 or 30 s.
            PlayerManager.SetPowerUpBonus(0.5f);
            game.Do("wait 2");
            Assert.Matches("powerup-timer \"(29|30)s\"", game.Show());
        }

        [Fact]
        public void BulletTimeLeavesTimeStoppedUnderTheMenus()
        {
            // Without Game.Playing the game sits in its menu with timeScale at 0.
            var game = new Game().Do("wait 5");
            Assert.Equal(0f, Time.timeScale);
            // fixedDeltaTime is saved so it can be compared once bullet time has ended under the
            // pause menu.
            float step = Time.fixedDeltaTime;
            // Bullet time starts and the pause menu opens at once. Time must still be stopped
            // after 2.5 s, past bullet time's span, and resuming restores scale 1.
            Gain(game.Do("click PLAY", "wait 0.5"), "MeleeEnemy").Do("tap space", "tap escape", "wait 2.5");
            Assert.Contains("\"PAUSED\"", game.Show());
            Assert.Equal(0f, Time.timeScale);
            game.Do("click RESUME");
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(step, Time.fixedDeltaTime);
        }

        [Fact]
        public void BoostSpeedAbilityAddsItsBoostToMovementWhileActive()
        {
            var game = Game.Playing();
            // The ability is built on a bare object; after one frame, its controller and a boost
            // of 3 are set by reflection, then it is activated.
            var boost = new GameObject("Boost").AddComponent<BoostSpeedAbility>();
            game.Host.Frames(1);
            typeof(BoostSpeedAbility).GetField("playerController", Private).SetValue(boost, GameScene.Player.GetComponent<PlayerController>());
            typeof(BoostSpeedAbility).GetField("boostAmount", Private).SetValue(boost, 3f);
            boost.Activate();
            Vector3 start = Player.position;
            // A walking speed of 5 plus the boost of 3 gives about 8 units in 1 s; after
            // Deactivate the player covers about 5 again.
            game.Do("press w", "wait 1");
            Assert.InRange((Player.position - start).magnitude, 7.8f, 8.2f);
            boost.Deactivate();
            start = Player.position;
            game.Do("wait 1");
            Assert.InRange((Player.position - start).magnitude, 4.8f, 5.2f);
        }
    }
}
