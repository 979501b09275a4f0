using Interaction;
using Player;
using ProtocolX14.Example;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace ProtocolX14.Tests
{
    public class InteractionTests
    {
        private static Health PlayerHealth => GameScene.Player.GetComponent<Health>();
        private static Scanner PlayerScanner => GameScene.Player.GetComponentInChildren<Scanner>();
        private static InputAction Attack => GameScene.Actions.FindAction("Attack");

        /// <summary>The player stepped to a spot, a few frames on.</summary>
        private static Game At(Game game, float x, float z)
        {
            GameScene.Player.transform.position = new Vector3(x, 0f, z);
            game.Host.Frames(3);
            return game;
        }

        [Fact]
        public void NearestInteractableShowsThePromptAndEInteracts()
        {
            var game = Game.Playing();
            Assert.DoesNotContain("INTERACT", game.Show());

            At(game, -10.5f, 0f);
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
            At(game, -12f, -8f).Do("tap e", "wait 0.1");
            Assert.Contains("\"+50 Max Health\"", game.Show());
            Assert.Equal(150f, PlayerHealth.MaxHealth);
            Assert.Null(GameObject.Find("MaxHealthItem"));

            At(game, -18f, -8f).Do("tap e", "wait 0.1");
            Assert.Contains("\"+5% Scan Speed\"", game.Show());
            Assert.Equal(0.05f, PlayerScanner.scanStrengthBonus, 3);

            At(game, -24f, -8f).Do("tap e", "wait 0.1");
            Assert.Contains("\"Scanner upgraded: +10% range, +20% scan speed\"", game.Show());
            Assert.Equal(1.1f, PlayerScanner.scanRangePercentageBonus, 3);
            Assert.Null(GameObject.Find("ScannerUpgradeItem"));
        }

        [Fact]
        public void UpgradeTerminalsGiveTheirUpgradeOnce()
        {
            var game = Game.Playing();
            At(game, -12f, 6.5f).Do("tap e", "tap e");
            Assert.Equal(110f, PlayerHealth.MaxBaseArmor);
            Assert.Equal(110f, PlayerHealth.CurrentArmor);

            At(game, -18f, 6.5f).Do("tap e");
            Assert.Equal(0.05f, GameScene.Player.GetComponent<PlayerPowerUpsController>().powerUpDurationPercentageBonus, 3);

            At(game, -24f, 6.5f).Do("tap e", "tap e");
            Assert.Equal(0.05f, PlayerScanner.scanStrengthBonus, 3);
            Assert.StartsWith("TerminalUsed", GameObject.Find("DebugUpgradeTerminal").GetComponent<Renderer>().sharedMaterial.name);
        }

        [Fact]
        public void TerminalsOpenShowTheirContentAndClose()
        {
            var game = Game.Playing();
            At(game, -10.5f, 0f).Do("tap e", "click View system status", "wait 0.1");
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

            At(game, -16.5f, 0f).Do("tap e", "wait 0.2");
            Assert.Contains("Label#terminal-status \"MAP\"", game.Show());
            Assert.Contains("(picture)", game.Show());
            game.Do("click CLOSE");
            Assert.Contains("sounds: terminal-click", game.Show());
            Assert.DoesNotContain("MAP", game.Show());

            At(game, -22.5f, 0f).Do("tap e");
            Assert.Contains("\"OBJECTIVE\"", game.Show());
            Assert.Contains("\"TIPS\"", game.Show());
            game.Do("click CONTROLS");
            Assert.Contains("\"[TRAINING]\"", game.Show());
            Assert.Contains("WASD          Move", game.Show());
            game.Do("click CLOSE");

            At(game, -28.5f, 0f).Do("tap e");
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
            At(game, -30f, 6.5f).Do("tap e");
            terminal.GetPropertyBlock(block);
            Assert.Equal(new Color(0.35f, 0.56f, 0.89f) * 4f, block.GetColor("_EmissionColor"));
            Assert.Null(InteractionSubscriptionManager.Nearest);

            At(game, -30f, 15f).Do("wait 1");
            Assert.True(GameObject.Find("Panel").transform.position.y > 0.5f);
        }

        [Fact]
        public void ShieldCoreShowsTheVictoryScreenOnce()
        {
            var game = Game.Playing();
            At(game, -12f, 14.5f).Do("tap e", "wait 0.5");
            string screen = game.Show();
            Assert.Contains("\"FLowmeter replaced: oxygen generator repaired.\"", screen);
            Assert.Equal(0f, Time.timeScale);

            Time.timeScale = 1f;
            InteractionSubscriptionManager.Interact();
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void CheatTeleportsThePlayerToItsPointAndSetsTheStats()
        {
            var game = Game.Playing().Do("tap f1");
            Assert.Equal(new Vector3(0f, 0f, 52f), GameScene.Player.transform.position);
            Assert.Equal(200f, PlayerHealth.MaxHealth);
            Assert.Equal(200f, PlayerHealth.CurrentArmor);
            Assert.Equal(15f, PlayerScanner.scanRangePercentageBonus);
            Assert.Equal(2f, PlayerScanner.scanStrengthBonus);
        }
    }
}
