/*
 * Walks the player up to interactables in the example scene and checks prompts, pickups, upgrade
 * terminals, terminal screens, the shield core, the cheat key, visual effects and the choice of
 * nearest interactable. At places the player at a spot and runs three frames, so the nearest
 * interactable has updated before the test reads it or taps e. Assertions read either scene state
 * directly or the text that Show renders.
 */
using System.Reflection;
using Interaction;
using Player;
using ProtocolX14.Example;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using VFX;
using Xunit;

namespace ProtocolX14.Tests
{
    public class InteractionTests
    {
        /// <summary>
        /// These are read anew on every access, so each assertion sees the current player
        /// components and action.
        /// </summary>
        private static Health PlayerHealth => GameScene.Player.GetComponent<Health>();
        private static Scanner PlayerScanner => GameScene.Player.GetComponentInChildren<Scanner>();
        private static InputAction Attack => GameScene.Actions.FindAction("Attack");

        /// <summary>The player stepped to a spot, a few frames on.</summary>
        private static Game At(Game game, float x, float z)
        {
            GameScene.Player.transform.position = new Vector3(x, 0f, z);
            game.Host.Frames(3);
            // Returns the same game so a Do call can be chained on.
            return game;
        }

        [Fact]
        public void NearestInteractableShowsThePromptAndEInteracts()
        {
            var game = Game.Playing();
            Assert.DoesNotContain("INTERACT", game.Show());

            // At this spot the terminal is the nearest interactable, so the [E] prompt and
            // INTERACT appear.
            At(game, -10.5f, -12f);
            Assert.Equal("Terminal", InteractionSubscriptionManager.Nearest.name);
            Assert.Contains("Label.interaction-prompt__key \"[E]\"", game.Show());
            Assert.Contains("\"INTERACT\"", game.Show());

            game.Do("tap e");
            Assert.Contains("\"Terminal accessed\"", game.Show());
        }

        [Fact]
        public void ItemsArePickedUpWithEAndChangeThePlayersStats()
        {
            var game = Game.Playing();
            // Picking up the max health item raises MaxHealth from 100 by 50 and removes the item.
            At(game, -12f, -20f).Do("tap e", "wait 0.1");
            Assert.Contains("\"+50 Max Health\"", game.Show());
            Assert.Equal(150f, PlayerHealth.MaxHealth);
            Assert.Null(GameObject.Find("MaxHealthItem"));

            At(game, -18f, -20f).Do("tap e", "wait 0.1");
            Assert.Contains("\"+5% Scan Speed\"", game.Show());
            // The 5% scan speed item is recorded as 0.05.
            Assert.Equal(0.05f, PlayerScanner.scanStrengthBonus, 3);

            At(game, -24f, -20f).Do("tap e", "wait 0.1");
            Assert.Contains("\"Scanner upgraded: +10% range, +20% scan speed\"", game.Show());
            // The scanner upgrade's range bonus is recorded as 1.1.
            Assert.Equal(1.1f, PlayerScanner.scanRangePercentageBonus, 3);
            Assert.Null(GameObject.Find("ScannerUpgradeItem"));

            At(game, -12f, 1f).Do("tap e", "wait 0.1");
            Assert.Contains("\"Key: VAULT\"", game.Show());
            Assert.Equal(1, PlayerManager.KeyInventory.CountOf("VAULT"));
        }

        [Fact]
        public void UpgradeTerminalsGiveTheirUpgradeOnce()
        {
            var game = Game.Playing();
            // e is tapped twice, yet armour rises only once, from 100 to 110.
            At(game, -12f, 10.5f).Do("tap e", "tap e");
            Assert.Equal(110f, PlayerHealth.MaxBaseArmor);
            Assert.Equal(110f, PlayerHealth.CurrentArmor);

            At(game, -18f, 10.5f).Do("tap e");
            Assert.Equal(0.05f, GameScene.Player.GetComponent<PlayerPowerUpsController>().powerUpDurationPercentageBonus, 3);

            // A second tap leaves the scan strength at 0.05, and the terminal's material is
            // swapped for one named TerminalUsed.
            At(game, -24f, 10.5f).Do("tap e", "tap e");
            Assert.Equal(0.05f, PlayerScanner.scanStrengthBonus, 3);
            Assert.StartsWith("TerminalUsed", GameObject.Find("DebugUpgradeTerminal").GetComponent<Renderer>().sharedMaterial.name);

            // A scanner range terminal grants its range too.
            var range = new GameObject("RangeTerminal").AddComponent<FlatUpgradeTerminal>();
            // Sets the private type and amount by reflection and calls Interact directly, so no
            // walking or prompt is involved; 0.5 is added to give 1.5.
            typeof(FlatUpgradeTerminal).GetField("type", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(range, FlatUpgradeType.ScannerRange);
            typeof(FlatUpgradeTerminal).GetField("flatAmount", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(range, 0.5f);
            range.Interact();
            Assert.Equal(1.5f, PlayerScanner.scanRangePercentageBonus, 3);
        }

        [Fact]
        public void TerminalsOpenShowTheirContentAndClose()
        {
            var game = Game.Playing();
            // Opening a terminal hides the prompt, disables the Attack action and frees the
            // cursor. Closing with e restores Attack and confines the cursor.
            At(game, -10.5f, -12f).Do("tap e", "click View system status", "wait 0.1");
            string screen = game.Show();
            Assert.Contains("\"TERMINAL v2.4.1\"", screen);
            Assert.Contains("\"All systems nominal\"", screen);
            Assert.DoesNotContain("INTERACT", screen);
            Assert.False(Attack.enabled);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);

            game.Do("tap e");
            Assert.DoesNotContain("Terminal accessed", game.Show());
            Assert.True(Attack.enabled);
            Assert.Equal(CursorLockMode.Confined, Cursor.lockState);

            // The map terminal shows a picture, and its CLOSE button plays terminal-click and
            // removes the MAP screen.
            At(game, -16.5f, -12f).Do("tap e", "wait 0.2");
            Assert.Contains("Label#terminal-status \"MAP\"", game.Show());
            Assert.Contains("(picture)", game.Show());
            game.Do("click CLOSE");
            Assert.Contains("sounds: terminal-click", game.Show());
            Assert.DoesNotContain("MAP", game.Show());

            // The training terminal's CONTROLS page lists the movement keys as aligned text.
            At(game, -22.5f, -12f).Do("tap e");
            Assert.Contains("\"OBJECTIVE\"", game.Show());
            Assert.Contains("\"TIPS\"", game.Show());
            game.Do("click CONTROLS");
            Assert.Contains("\"[TRAINING]\"", game.Show());
            Assert.Contains("WASD          Move", game.Show());
            game.Do("click CLOSE");

            At(game, -28.5f, -12f).Do("tap e");
            screen = game.Show();
            Assert.Contains("\"ARCHIVE\"", screen);
            Assert.Contains("\"LOGS\"", screen);
            Assert.Contains("\"No archived events found.\"", screen);
        }

        [Fact]
        public void HubDoorTerminalUnlocksItsDoorAndLightsUp()
        {
            var game = Game.Playing();
            var terminal = GameObject.Find("HubDoorTerminal").GetComponent<Renderer>();
            var block = new MaterialPropertyBlock();
            At(game, 24f, 18.5f).Do("tap e");
            terminal.GetPropertyBlock(block);
            // After use, the hub door terminal glows at four times the unlocked colour and is no
            // longer offered as nearest.
            Assert.Equal(new Color(0.35f, 0.56f, 0.89f) * 4f, block.GetColor("_EmissionColor"));
            Assert.Null(InteractionSubscriptionManager.Nearest);

            At(game, 27f, 27f).Do("wait 1");
            // Approaching the hub door for a second lifts its panel above 0.5.
            Assert.True(GameObject.Find("HubDoor").transform.Find("Panel").transform.position.y > 0.5f);
        }

        [Fact]
        public void ShieldCoreShowsTheVictoryScreenOnce()
        {
            var game = Game.Playing();
            At(game, -12f, 18.5f).Do("tap e", "wait 0.5");
            string screen = game.Show();
            Assert.Contains("\"FLowmeter replaced: oxygen generator repaired.\"", screen);
            // The victory screen stops time. Calling Interact again after time is restored must
            // not pause it again.
            Assert.Equal(0f, Time.timeScale);

            Time.timeScale = 1f;
            InteractionSubscriptionManager.Interact();
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void CheatTeleportsThePlayerToItsPointAndSetsTheStats()
        {
            // F1 moves the player to (0,0,52) and sets maximum health, armour and both scanner
            // bonuses to fixed values.
            var game = Game.Playing().Do("tap f1");
            Assert.Equal(new Vector3(0f, 0f, 52f), GameScene.Player.transform.position);
            Assert.Equal(200f, PlayerHealth.MaxHealth);
            Assert.Equal(200f, PlayerHealth.CurrentArmor);
            Assert.Equal(15f, PlayerScanner.scanRangePercentageBonus);
            Assert.Equal(2f, PlayerScanner.scanStrengthBonus);
        }

        [Fact]
        public void EffectsReadTheirInputs()
        {
            var game = Game.Playing();
            // Drift while standing is measured first; two seconds of moving forward must add more
            // than one and a half times that drift. The message reports both values on failure.
            float Sky() => RenderSettings.skybox.GetFloat("_Rotation");
            float before = Sky();
            game.Do("wait 2");
            float idle = Sky() - before;
            game.Do("press w", "wait 2");
            Assert.True(Sky() - before - idle > 1.5f * idle, $"idle {idle}, then {Sky() - before - idle} moving");
            game.Do("release w");

            var sweep = GameObject.Find("Scanner Sweep").GetComponent<LineRenderer>();
            // The scanner sweep line is shown only while the right mouse button is held.
            game.Do("rmb down");
            Assert.True(sweep.enabled);
            game.Do("rmb up");
            Assert.False(sweep.enabled);

            var bag = GameObject.Find("CoreBag").transform;
            var art = GameObject.Find("ScanSpeedItem").transform.Find("Art");
            var spin = art.rotation;
            float size = bag.localScale.x;
            // Half a second must change the bag's scale and the item art's rotation, so both
            // animate.
            game.Do("wait 0.5");
            Assert.NotEqual(size, bag.localScale.x);
            Assert.NotEqual(spin, art.rotation);
            var block = new MaterialPropertyBlock();
            GameObject.Find("ShieldCore").GetComponent<Renderer>().GetPropertyBlock(block);
            Assert.True(block.GetColor("_EmissionColor").r > 0.5f);
            GameObject.Find("Blob").GetComponent<Renderer>().GetPropertyBlock(block);
            Assert.True(block.GetColor("_EmissionColor").r > 0.1f);
            art.GetComponent<Renderer>().GetPropertyBlock(block);
            // The scan speed item's art takes its colour from UpgradeColors for its upgrade type.
            Assert.Equal(UpgradeColors.Get(PercentageUpgradeType.ScannerSpeed), block.GetColor("_BaseColor"));
        }

        [Fact]
        public void NearestIsTheCloserOfASubscribedItemByPivotAndACollidersSurfaceInReach()
        {
            var game = Game.Playing();
            var item = GameObject.Find("MaxHealthItem").GetComponent<ItemBase>();
            // With the item pickable, at z -15.5 the terminal is nearest and at z -17 the item
            // wins.
            item.MakeItemPickable();
            At(game, -12f, -15.5f);
            Assert.Equal("Terminal", InteractionSubscriptionManager.Nearest.name);
            At(game, -12f, -17f);
            Assert.Equal("MaxHealthItem", InteractionSubscriptionManager.Nearest.name);
            // Once the item is unpickable the terminal wins at the same spot, and at z -17.8
            // nothing is in reach.
            item.MakeItemUnpickable();
            At(game, -12f, -17f);
            Assert.Equal("Terminal", InteractionSubscriptionManager.Nearest.name);
            At(game, -12f, -17.8f);
            Assert.Null(InteractionSubscriptionManager.Nearest);
        }

        [Fact]
        public void HitEffectsLightUpAndFadeAway()
        {
            var game = Game.Playing();
            HitEffects.SpawnImpactDecal(new Vector3(-12f, 0f, -30f), Vector3.up);
            HitEffects.SpawnDoorSpill(new Vector3(-18f, 0f, -30f), Color.cyan);
            HitEffects.SpawnDeathBurst(new Vector3(-24f, 0f, -30f), Color.red);
            var spill = GameObject.Find("DoorSpill").GetComponent<Light>();
            var burst = GameObject.Find("DeathBurst").GetComponent<ParticleSystem>();
            var decal = GameObject.Find("ImpactDecal(Clone)").GetComponent<DecalProjector>();
            // The spill starts at intensity 6 and the burst with 18 to 28 particles. After 0.05
            // seconds both the light and the decal have faded part way, and one second later all
            // three objects are gone.
            Assert.Equal(6f, spill.intensity);
            Assert.InRange(burst.particleCount, 18, 28);

            game.Do("wait 0.05");
            Assert.InRange(spill.intensity, 0.5f, 5.5f);
            Assert.InRange(decal.fadeFactor, 0.5f, 0.95f);
            game.Do("wait 1");
            Assert.Null(GameObject.Find("DoorSpill"));
            Assert.Null(GameObject.Find("ImpactDecal(Clone)"));
            Assert.Null(GameObject.Find("DeathBurst"));
        }

        [Fact]
        public void AHitEnemyFlashesForATenthOfASecondAndAnAlertedOnePulsesRed()
        {
            var game = Game.Playing();
            var enemy = new GameObject("Grunt");
            var health = enemy.AddComponent<Health>();
            enemy.AddComponent<Enemy.Enemy>();
            var body = enemy.AddComponent<MeshRenderer>();
            var pulse = enemy.AddComponent<EnemyAlertPulse>();
            // The renderer is set by reflection because the enemy is built from scratch; one frame
            // then lets the new components start.
            typeof(EnemyAlertPulse).GetField("enemyRenderer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pulse, body);
            health.SetMaxHealth(100f);
            game.Host.Frames(1);

            health.TakeDamage(10f);
            // A hit sets bit 9 of the body's rendering layer mask, and the bit must be clear again
            // 0.15 seconds later.
            Assert.NotEqual(0u, body.renderingLayerMask & (1u << 9));
            game.Do("wait 0.15");
            Assert.Equal(0u, body.renderingLayerMask & (1u << 9));

            // An alert turns the rim colour to (1, 0.2, 0.2) and raises an AlertFlash. After half
            // a second the rim intensity is back to 0 and the flash is gone.
            pulse.TriggerAlert();
            game.Host.Frames(1);
            var block = new MaterialPropertyBlock();
            body.GetPropertyBlock(block);
            Assert.Equal(new Color(1f, 0.2f, 0.2f, 1f), block.GetColor("_RimColor"));
            Assert.NotNull(GameObject.Find("AlertFlash"));
            game.Do("wait 0.5");
            body.GetPropertyBlock(block);
            Assert.Equal(0f, block.GetFloat(Shader.PropertyToID("_RimIntensity")));
            Assert.Null(GameObject.Find("AlertFlash"));
        }

        [Fact]
        public void SkyboxDriftWithoutItsMaterialWarnsOnceAndStops()
        {
            var game = Game.Playing();
            // A second SkyboxDrift must log the warning and disable itself within two frames.
            var drift = new GameObject("Second Drift").AddComponent<SkyboxDrift>();
            game.Host.Frames(2);
            Assert.Contains("[Warning] [SkyboxDrift] 'Materials/Space Skybox' not found.", game.Log.ToString());
            Assert.False(drift.enabled);
        }
    }
}
