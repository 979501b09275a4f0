/*
 * Plays the example scene through its combat flow: enemies dying with their floating bars,
 * encounter and wave rooms locking their doors, the boss arena, combat music, doors, keys and the
 * static CombatState counters. Most tests move the player with scripted key presses or Teleport.
 * They then read the doors' indicator lights, the rendered UI text from Show, or static state such
 * as CombatState and BossWaveArea. Some set up a room through private fields by reflection, so
 * renaming those fields breaks the tests only at run time.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Doors;
using Enemy;
using ProtocolX14.Example;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;
using Foe = Enemy.Enemy;

namespace ProtocolX14.Tests
{
    /// <summary>Issue 6: enemies, combat areas, the boss arena, doors, keys and combat music, played in the scene.</summary>
    public class CombatAreaTests
    {
        /// <summary>
        /// Indicator colours are compared exactly, so any change to the doors' lock tint must be
        /// mirrored here.
        /// </summary>
        private static readonly Color Unlocked = new(0.35f, 0.56f, 0.89f), Locked = new(1f, 0.2f, 0.2f);

        /// <summary>
        /// Picks enemies by EnemyName, optionally only those beyond an x coordinate; the boss tests
        /// pass 20 to keep only the arena's enemies.
        /// </summary>
        private static Foe[] Enemies(string kind, float minX = -100f) => Object.FindObjectsByType<Foe>(FindObjectsSortMode.None)
            .Where(e => e.EnemyName == kind && e.transform.position.x > minX).ToArray();
        /// <summary>
        /// 1000 damage is enough to kill any enemy these tests use; the boss has 200 health.
        /// </summary>
        private static void Kill(Component c) => c.GetComponent<Health>().TakeDamage(1000f);
        /// <summary>
        /// Looks up the door by name, then its LockIndicator child light.
        /// </summary>
        private static Color Indicator(string door) => GameObject.Find(door).transform.Find("LockIndicator").GetComponent<Light>().color;
        /// <summary>
        /// Two frames after the move let the areas' triggers see the new position before the next
        /// check.
        /// </summary>
        private static void Teleport(Game game, float x, float z) { GameScene.Player.transform.position = new Vector3(x, 0, z); game.Host.Frames(2); }

        [Fact]
        public void Enemies_DieWithEnemyDiedAndShowAHealthBarThatFades()
        {
            var game = Game.Playing();
            var melee = Enemies("MeleeEnemy").Single();
            Assert.NotNull(melee.GetComponent<Interaction.EmissivePulse>());
            melee.GetComponent<Health>().TakeDamage(10f);
            // 10 damage leaves the bar at 75%, so this enemy has 40 maximum health. The bar must
            // be gone 4.6 seconds later.
            Assert.Contains("enemy-bar__health-fill 75%", game.Do("wait 0.1").Show());
            Assert.DoesNotContain("enemy-bar", game.Do("wait 4.6").Show());

            Foe died = null;
            // The handler keeps the instance passed by EnemyDied, to be compared with the enemy
            // that was killed.
            melee.EnemyDied += e => died = e;
            melee.GetComponent<Health>().TakeDamage(10f);
            Kill(melee);
            game.Host.Frames(1);
            Assert.Same(melee, died);
            // Unity's overloaded == makes a destroyed object compare equal to null while the test
            // still holds the reference.
            Assert.True(melee == null);
            Assert.DoesNotContain("enemy-bar", game.Show());
        }

        [Fact]
        public void EncounterRoom_LocksItsDoorAndFightsUntilItsEnemiesAreDead()
        {
            // Walking forward-left for 4.5 seconds brings the player into the encounter room.
            var game = Game.Playing().Do("press w", "press a", "wait 4.5", "release w", "release a");
            Assert.Equal(CombatMode.Encounter, CombatState.CurrentMode);
            Assert.Equal(Locked, Indicator("EncounterDoor"));
            var enemies = Enemies("MeleeEnemy").Concat(Enemies("ShootingEnemy")).ToArray();
            Assert.All(enemies, e => Assert.True(e.isInCombat));

            foreach (var e in enemies) Kill(e);
            // One frame after the last enemy dies, combat must have ended and the door turned back
            // to the unlocked colour.
            game.Host.Frames(1);
            Assert.False(CombatState.InCombat);
            Assert.Equal(Unlocked, Indicator("EncounterDoor"));
        }

        [Fact]
        public void WaveRoom_SpawnsAndCountsItsWavesThenShowsRoomCleared()
        {
            var game = Game.Playing();
            // Not repeatable, with a second encounter of one robot after the first.
            var area = Object.FindFirstObjectByType<WaveArea>();
            // Makes the room non-repeatable and appends an encounter whose only wave is the first
            // encounter's second wave, so a second visit has exactly one wave.
            typeof(WaveArea).GetField("isRepeatable", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(area, false);
            var encounters = (List<EnemyEncounter>)typeof(WaveArea).GetField("encountersEnemyPrefabs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(area);
            encounters.Add(new EnemyEncounter { waves = { encounters[0].waves[1] } });
            game.Do("press w", "press d", "wait 5", "release w", "release d");
            Assert.Equal(CombatMode.Wave, CombatState.CurrentMode);
            Assert.Equal(Locked, Indicator("WaveDoor"));
            // No dashers exist when the room locks. After 1.2 seconds the counter reads 1/2 and
            // two dashers stand beyond x 20 at unit scale.
            Assert.Empty(Enemies("DashingEnemy"));
            Assert.Contains("\"1/2\"", game.Do("wait 1.2").Show());
            var dashers = Enemies("DashingEnemy");
            Assert.Equal(2, dashers.Length);
            Assert.All(dashers, d => Assert.True(d.transform.position.x > 20f && d.transform.localScale == Vector3.one));

            foreach (var d in dashers) Kill(d);
            // Killing both dashers brings wave 2/2 with a single robot, and killing it shows ROOM
            // CLEARED and unlocks the door.
            Assert.Contains("\"2/2\"", game.Do("wait 1.2").Show());
            Kill(Enemies("RobotEnemy").Single());
            Assert.Contains("\"ROOM CLEARED\"", game.Do("wait 0.1").Show());
            Assert.False(CombatState.InCombat);
            Assert.Equal(Unlocked, Indicator("WaveDoor"));

            // Leaving to x 10 and returning starts the appended encounter, counted 1/1. After that
            // is cleared, another return starts no combat, since the room is no longer repeatable.
            Teleport(game, 10, 0);
            Teleport(game, 30, 0);
            Assert.Contains("\"1/1\"", game.Do("wait 1.2").Show());
            Kill(Enemies("RobotEnemy").Single());
            Teleport(game, 10, 0);
            Teleport(game, 30, 0);
            Assert.False(CombatState.InCombat);
        }

        [Fact]
        public void BossArena_ShowsTheBossBarSendsWavesAndCompletesOnTheBossDeath()
        {
            // The scripted walk, e tap and second walk bring the player into the boss arena, where
            // one melee enemy waits beyond x 20.
            var game = Game.Playing().Do("press w", "wait 6.2", "release w", "tap e", "press w", "wait 2.8", "release w", "wait 1.2");
            Assert.True(BossWaveArea.IsBossCombatActive);
            Assert.Single(Enemies("MeleeEnemy", 20f));
            var boss = GameObject.Find("Boss").GetComponent<Health>();
            // 110 damage out of 200 shows 90 / 200, and the trailing fill must still show a
            // nonzero value right after the hit.
            boss.TakeDamage(110f);
            string screen = game.Do("wait 0.1").Show();
            Assert.Contains("Label.boss-healthbar__name \"BOSS\"", screen);
            Assert.Contains("\"90 / 200\"", screen);
            Assert.Matches("boss-healthbar__trailing [1-9]", screen);
            game.Do("wait 1.2");
            Assert.Equal(2, Enemies("ShootingEnemy", 20f).Length);

            // The wave cleared, the player leaves and comes back within the wave delay: one wave follows.
            foreach (var e in Enemies("MeleeEnemy", 20f).Concat(Enemies("ShootingEnemy", 20f))) Kill(e);
            // Clearing the wave and walking back out ends boss combat and hides the bar. Walking
            // in again restarts it, and only one further wave of two shooters follows.
            game.Do("press s", "wait 2", "release s");
            Assert.False(BossWaveArea.IsBossCombatActive);
            Assert.DoesNotContain("BOSS", game.Show());
            game.Do("press w", "wait 2", "release w");
            Assert.True(BossWaveArea.IsBossCombatActive);
            game.Do("wait 2.2");
            Assert.Equal(2, Enemies("ShootingEnemy", 20f).Length);
            // The boss's death alone does not end the arena while its shooters live; combat ends a
            // frame after they die, and HubDoor unlocks.
            Kill(boss);
            game.Host.Frames(1);
            Assert.True(BossWaveArea.IsBossCombatActive);
            foreach (var e in Enemies("ShootingEnemy", 20f)) Kill(e);
            game.Host.Frames(1);
            Assert.False(BossWaveArea.IsBossCombatActive);
            Assert.False(CombatState.InCombat);
            Assert.Equal(Unlocked, Indicator("HubDoor"));
        }

        [Fact]
        public void CombatMusic_CrossFadesToTheEncounterClipAtTheSettingsVolumeAndBackToSilence()
        {
            var game = Game.Playing().Do("tap escape", "click SETTINGS");
            // Sets the Music Volume slider through the UI before Apply, so the value reaches both
            // the music source and PlayerPrefs.
            Host.UiRoot().Query<Label>().ToList().First(l => l.text == "Music Volume").parent.Q<Slider>().value = 0.5f;
            game.Do("click APPLY", "click BACK", "click RESUME", "press w", "press a", "wait 4.5", "release w", "release a", "wait 2");
            Assert.Contains("sounds: Encounter Music", game.Show());
            // Exactly one child source under Music is playing during the encounter, and it runs at
            // the saved volume of 0.5.
            var music = GameObject.Find("Music").GetComponentsInChildren<AudioSource>().Single(s => s.isPlaying);
            Assert.Equal(0.5f, music.volume, 3);
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("music_volume"));

            foreach (var e in Enemies("MeleeEnemy").Concat(Enemies("ShootingEnemy"))) Kill(e);
            game.Do("wait 3");
            // Three seconds after the fight ends the sound list is empty. Carriage returns are
            // stripped so the match does not depend on line endings.
            Assert.Contains("sounds: \n", game.Show().Replace("\r", ""));
        }

        [Fact]
        public void Doors_OpenForThePlayerCloseBehindWithSoundsAndStayShutUnderACombatLock()
        {
            var game = Game.Playing();
            var panel = GameObject.Find("WaveDoor").transform.Find("Panel");
            // Standing at x 20 opens the wave door with a DoorSpill light and the DoorOpen sound;
            // after 1.2 seconds in all, the panel sits at local z 1.
            Teleport(game, 20, 0);
            Assert.Equal(new Color(0f, 0.9f, 1f), GameObject.Find("DoorSpill").GetComponent<Light>().color);
            Assert.Contains("sounds: DoorOpen", game.Do("wait 0.5").Show());
            game.Do("wait 0.7");
            Assert.Equal(1f, panel.localPosition.z, 3);
            Assert.Equal(Unlocked, Indicator("WaveDoor"));
            // The vault door's indicator shows the colour KeyColors gives its key instead of the
            // lock colour.
            Assert.Equal(KeyColors.Get("VAULT"), Indicator("VaultDoor"));

            Teleport(game, 10, 0);
            Assert.Contains("sounds: DoorClose", game.Do("wait 0.5").Show());
            // Entering the wave room at x 30 locks its door. Coming back to x 20 must then neither
            // play DoorOpen nor move the panel from local z 0.
            Teleport(game, 30, 0);
            Assert.Equal(Locked, Indicator("WaveDoor"));
            Teleport(game, 20, 0);
            Assert.DoesNotContain("DoorOpen", game.Do("wait 1.2").Show());
            Assert.Equal(0f, panel.localPosition.z, 3);
        }

        [Fact]
        public void Keys_PickedUpKeyOpensTheVaultDoorAndWithoutItTheDoorWarns()
        {
            // Walking back-left and pressing e reaches the vault door without the key, which shows
            // the locked message.
            var game = Game.Playing().Do("press a", "press s", "wait 4.2", "release a", "release s", "tap e");
            Assert.Contains("\"Seems like the door is locked, I should find a key\"", game.Show());
            // The walk forward-right reaches the key. The inventory header counts one key, and the
            // key icon shows the key's first two letters.
            string screen = game.Do("press w", "press d", "wait 1.8", "release w", "release d", "tap e").Show();
            Assert.Contains("\"Key: VAULT\"", screen);
            Assert.Contains("Label#keys-count.inventory-header__count \"01\"", screen);
            Assert.Contains("Label.key-icon-label \"VA\"", screen);

            // Walking back to the door with the key uses it, consumes it and brings the count back
            // to 00.
            screen = game.Do("press a", "press s", "wait 1.8", "release a", "release s", "tap e").Show();
            Assert.Contains("\"Keycard used: VAULT\"", screen);
            Assert.Contains("\"Door opened! Consumed VAULT key\"", screen);
            Assert.Contains("inventory-header__count \"00\"", screen);
            Assert.Equal(Unlocked, Indicator("VaultDoor"));
        }

        [Fact]
        public void DebugDoorLockAndDebugKey_ToggleTheLockKeyAndHandOverTheKeyOnDeath()
        {
            var game = Game.Playing();
            Assert.Equal(KeyColors.Get("LOCK"), Indicator("SecretDoor"));
            var doorLock = GameObject.Find("DebugDoorLock").GetComponent<Health>();
            // Each 5-damage hit on DebugDoorLock toggles the secret door between unlocked and
            // locked with LOCK.
            doorLock.TakeDamage(5f);
            Assert.Equal(Unlocked, Indicator("SecretDoor"));
            doorLock.TakeDamage(5f);
            Assert.Equal(KeyColors.Get("LOCK"), Indicator("SecretDoor"));

            // Killing DebugKey hands one LOCK key to the player and removes the key object.
            Kill(GameObject.Find("DebugKey").transform);
            Assert.Contains("\"Key: LOCK\"", game.Do("wait 0.1").Show());
            Assert.Equal(1, GameScene.Player.GetComponent<KeyInventory>().CountOf("LOCK"));
            Assert.Null(GameObject.Find("DebugKey"));
        }

        [Fact]
        public void KeysAreTakenAllOrNothingAndAKeyLockedTwiceNeedsTwoCopies()
        {
            // A plain Game instead of Game.Playing() is enough, since only components are called
            // here.
            new Game();
            var keys = GameScene.Player.GetComponent<KeyInventory>();
            keys.AddKey("A");
            // One copy of A does not satisfy a list that names A twice.
            Assert.False(keys.ContainsKeys(new List<string> { "A", "A" }));
            // A failed consume takes nothing: A is still there after the list A, B fails on B.
            Assert.False(keys.ConsumeKeys(new List<string> { "A", "B" }));
            Assert.Equal(1, keys.CountOf("A"));
            keys.AddKey("A");
            Assert.True(keys.ConsumeKeys(new List<string> { "A", "A" }));
            Assert.Empty(keys.Keys);

            var door = GameObject.Find("VaultDoor").GetComponent<DoorController>();
            // The vault door starts locked to VAULT in the scene, so this call locks it with VAULT
            // a second time.
            door.LockDoorWithKey("VAULT");
            door.UnlockDoorWithKeys(new List<string> { "VAULT" });
            Assert.True(door.CanInteract);
            // A key unlock made while the door is combat-locked must still leave the door
            // interactable once the combat lock lifts.
            door.CombatLockDoor();
            door.UnlockDoorWithKeys(new List<string> { "VAULT" });
            door.CombatUnlockDoor();
            Assert.True(door.CanInteract);
            door.UnlockDoorWithKeys(new List<string> { "VAULT" });
            Assert.False(door.CanInteract);
        }

        [Fact]
        public void CombatStateCountsAreasPutsWaveOverEncounterAndTellsOnlyChanges()
        {
            new Game();
            var modes = new List<CombatMode>();
            CombatState.OnCombatModeChanged += modes.Add;
            // The expected list traces the events. Encounter raises Encounter. The first Wave
            // raises Wave, which outranks Encounter, and the second Wave raises nothing. The first
            // Wave exit leaves one wave and raises nothing; the second falls back to Encounter.
            // The first Encounter exit gives None, and the extra exit changes nothing. The final
            // enter and exit add Encounter and None.
            CombatState.EnterCombat(CombatMode.Encounter);
            CombatState.EnterCombat(CombatMode.Wave);
            CombatState.EnterCombat(CombatMode.Wave);
            CombatState.ExitCombat(CombatMode.Wave);
            CombatState.ExitCombat(CombatMode.Wave);
            CombatState.ExitCombat(CombatMode.Encounter);
            CombatState.ExitCombat(CombatMode.Encounter);
            CombatState.EnterCombat(CombatMode.Encounter);
            CombatState.ExitCombat(CombatMode.Encounter);
            Assert.Equal(new[] { CombatMode.Encounter, CombatMode.Wave, CombatMode.Encounter, CombatMode.None, CombatMode.Encounter, CombatMode.None }, modes);
        }

        [Fact]
        public void ARepeatableWaveRoomRunsAgainButNotWhileThePlayerStaysInItsBlockArea()
        {
            var game = Game.Playing();
            Teleport(game, 30, 0);
            game.Do("wait 1.2");
            // The first visit's two waves, dashers then the robot, are cleared to end combat.
            foreach (var d in Enemies("DashingEnemy")) Kill(d);
            Teleport(game, 25, 0);
            game.Do("wait 1.2");
            Kill(Enemies("RobotEnemy").Single());
            game.Host.Frames(1);
            Assert.False(CombatState.InCombat);

            // Moving to x 21.5 and back to x 25 must not restart the room.
            Teleport(game, 21.5f, 0);
            Teleport(game, 25, 0);
            Assert.False(CombatState.InCombat);
            // Leaving to x 10 and returning to x 30 starts the room again at wave 1/2, two frames
            // after arrival.
            Teleport(game, 10, 0);
            Teleport(game, 30, 0);
            Assert.Equal(CombatMode.Wave, CombatState.CurrentMode);
            Assert.Contains("\"1/2\"", game.Show());
        }

        [Fact]
        public void MockBossRefillsItsHealthInsteadOfDyingWhenItsFlagIsSet()
        {
            new Game();
            var boss = GameObject.Find("Boss");
            // With the private flag set by reflection, 500 damage against a 200-health boss
            // refills it to 200 instead of destroying it.
            typeof(MockBoss).GetField("ResetHealthOnDeath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(boss.GetComponent<MockBoss>(), true);
            boss.GetComponent<Health>().TakeDamage(500f);
            Assert.Equal(200f, boss.GetComponent<Health>().CurrentHealth);
            Assert.True(boss != null);
        }
    }
}
