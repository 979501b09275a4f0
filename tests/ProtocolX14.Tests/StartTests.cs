/*
 * Drives the game with scripted player input and checks both the text dump of the UI and global
 * engine state. Each test builds a Game and feeds it commands such as "wait", "tap", "click",
 * "mouse", "lmb" and "set". It then asserts on the string from Show() or queries the UI tree
 * through Host.UiRoot(). Pause state lives in process-wide statics (Time.timeScale,
 * InputManager.PlayerInputEnabled, Cursor.current), so each check reads them right after the step
 * it tests.
 */
using System;
using System.IO;
using System.Linq;
using ProtocolX14.Example;
using UI;
using UI.Components;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace ProtocolX14.Tests
{
    /// <summary>The start: splash, menus, pause, overlays, end screens, toasts and dialogs, typed as a player would.</summary>
    public class StartTests
    {
        /// <summary>
        /// Five seconds is past the splash, which Boot shows gives way to the menu somewhere
        /// between 4.4 and 4.6 seconds.
        /// </summary>
        private static Game AtMenu() => new Game().Do("wait 5");
        /// <summary>
        /// Packs time scale and the player input flag so that one Assert.Equal checks "frozen" as
        /// (0, false) or "running" as (1, true).
        /// </summary>
        private static (float, bool) TimeAndInput => (Time.timeScale, InputManager.PlayerInputEnabled);

        [Fact]
        public void Boot()
        {
            var game = new Game();
            // A new game opens on the splash with time stopped and player input off.
            Assert.Contains("\"PROTOCOL X14\"", game.Show());
            Assert.Equal((0f, false), TimeAndInput);
            // At 4.4 s the menu is not up yet, and 0.2 s more (4.6 s in total) brings it up, which
            // brackets the splash's own timeout.
            game.Do("wait 4.4");
            Assert.DoesNotContain("\"PLAY\"", game.Show());
            Assert.Contains("\"PLAY\"", game.Do("wait 0.2").Show());
            // Pressing space or clicking at screen centre after only 0.5 s skips the splash early.
            Assert.Contains("\"PLAY\"", new Game().Do("wait 0.5", "tap space").Show());
            Assert.Contains("\"PLAY\"", new Game().Do("wait 0.5", "mouse 960 540", "lmb down").Show());
        }

        [Fact]
        public void MainMenu()
        {
            // PLAY leads straight into gameplay, where the mission toast and the equipment panel
            // appear within 0.1 s.
            var game = AtMenu().Do("click PLAY", "wait 0.1");
            Assert.Contains("\"Mission started\"", game.Show());
            Assert.Contains("\"EQUIPMENT\"", game.Show());
            // Gameplay needs time running, input enabled and a cursor set.
            Assert.True(Time.timeScale == 1f && InputManager.PlayerInputEnabled && Cursor.current != null);

            game = AtMenu();
            // Each overlay's title class is the lowercase button label plus "-screen__title", for
            // example "SETTINGS" gives "settings-screen__title". The same game is reused, so BACK
            // must return to the main menu every time.
            foreach (var overlay in new[] { "SETTINGS", "CONTROLS", "ABILITIES", "CREDITS" })
            {
                Assert.Contains(overlay.ToLowerInvariant() + "-screen__title", game.Do("click " + overlay).Show());
                Assert.Contains("main-menu__title", game.Do("click BACK").Show());
            }
            // Host.Quit records that a quit was requested.
            Assert.True(game.Do("click QUIT").Host.Quit);
        }

        [Fact]
        public void Pause()
        {
            var game = Game.Playing().Do("tap escape");
            Assert.Equal((0f, false), TimeAndInput);
            Assert.Contains("\"PAUSED\"", game.Show());
            // The HUD stays drawn beneath the pause menu.
            Assert.Contains("\"EQUIPMENT\"", game.Show());
            // A second escape toggles the pause off, and RESUME has the same effect.
            game.Do("tap escape");
            Assert.Equal((1f, true), TimeAndInput);
            Assert.DoesNotContain("PAUSED", game.Show());
            game.Do("tap escape", "click RESUME");
            Assert.Equal((1f, true), TimeAndInput);

            game.Do("tap escape");
            // The pause menu offers the same overlays as the main menu except CREDITS, and BACK
            // here returns to the pause menu.
            foreach (var overlay in new[] { "SETTINGS", "CONTROLS", "ABILITIES" })
            {
                Assert.Contains(overlay.ToLowerInvariant() + "-screen__title", game.Do("click " + overlay).Show());
                Assert.Contains("\"PAUSED\"", game.Do("click BACK").Show());
            }

            // Unity's overloaded == reports destroyed objects as null. After RESTART the old
            // reference therefore compares null while GameScene.Player holds a freshly spawned
            // player.
            GameObject player = GameScene.Player;
            Assert.Contains("splash-screen__title", game.Do("click RESTART").Show());
            Assert.True(player == null && GameScene.Player != null);

            // Leaving to the main menu from pause hides the HUD and leaves time frozen.
            game = Game.Playing().Do("tap escape", "click MAIN MENU");
            Assert.Contains("main-menu__title", game.Show());
            Assert.DoesNotContain("EQUIPMENT", game.Show());
            Assert.Equal((0f, false), TimeAndInput);
            // QUIT is also reachable from the pause menu during a game.
            Assert.True(game.Do("click PLAY", "tap escape", "click QUIT").Host.Quit);
        }

        [Fact]
        public void Settings()
        {
            var game = AtMenu().Do("click SETTINGS");
            // Sliders and dropdowns are compared in query order. The checks below show master
            // volume first and music volume third among the sliders, with VSync as the last
            // dropdown.
            var sliders = Host.UiRoot().Query<Slider>().ToList();
            var drops = Host.UiRoot().Query<DropdownField>().ToList();
            Assert.Equal(new[] { 0.8f, 1f, 0.3f, 0.5f }, sliders.Select(s => s.value));
            Assert.Equal(new[] { "1920x1080", "Borderless", "High", "Every V-Blank" }, drops.Select(d => d.value));

            // "set" addresses a control by its visible label.
            game.Do("set Master Volume = 0.5", "set Music Volume = 0.6", "set Resolution = 1280x720", "set Fullscreen = Windowed", "set Quality = Low", "set VSync = Off");
            game.Do("click APPLY");
            Assert.Contains("\"Settings applied\"", game.Show());
            Assert.Equal((1280, 720, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
            // Quality "Low" maps to level 0, and VSync "Off" to a vSyncCount of 0.
            Assert.Equal((0, 0), (QualitySettings.GetQualityLevel(), QualitySettings.vSyncCount));
            Assert.Equal(0.5f, AudioListener.volume);
            // Music volume is a private instance field, so it is read by reflection from the
            // scene's GlobalAudioManager.
            var music = typeof(GlobalAudioManager).GetField("musicVolume", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Assert.Equal(0.6f, music.GetValue(UnityEngine.Object.FindFirstObjectByType<GlobalAudioManager>()));

            // keepPrefs: true starts a fresh game that keeps stored preferences. It expects master
            // 0.5 and music 0.6 to persist while the other two sliders keep their defaults.
            new Game(keepPrefs: true).Do("wait 5", "click SETTINGS");
            Assert.Equal(new[] { 0.5f, 1f, 0.6f, 0.5f }, Host.UiRoot().Query<Slider>().ToList().Select(s => s.value));
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.Equal("Off", Host.UiRoot().Query<DropdownField>().ToList().Last().value);
        }

        [Fact]
        public void Abilities()
        {
            // Writes an ability text in markdown: "#" gives the name, "## Description" the body
            // and "## Armament mode: X" a mode shown in capitals. The finally block deletes the
            // folder so no later test sees it.
            string dir = Path.Combine(UnityEngine.Resources.Root, "Ability Texts"), file = Path.Combine(dir, "Dash.md");
            Directory.CreateDirectory(dir);
            File.WriteAllText(file, "# Dash\n## Description\nBurst forward.\n## Armament mode: Rail gun\nPierces armour.\n");
            try
            {
                var game = AtMenu().Do("click ABILITIES");
                Assert.Contains("\"PULSE RIFLE\"", game.Show());
                // Selecting another ability replaces the armament panel rather than adding to it.
                string fortify = game.Do("click FORTIFY").Show();
                Assert.Contains("\"HEAVY CANNON\"", fortify);
                Assert.DoesNotContain("PULSE RIFLE", fortify);
                string dash = game.Do("click DASH").Show();
                Assert.Contains("\"Burst forward.\"", dash);
                Assert.Contains("\"RAIL GUN\"", dash);
                Assert.Contains("\"Pierces armour.\"", dash);
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void Credits()
        {
            var game = AtMenu().Do("click CREDITS");
            Assert.Contains("\"3D ENVIRONMENTS\"", game.Show());
            Assert.Contains("\"FONTS\"", game.Show());
            // The link click is reported by a "[browser] open" line on Console.Out. Stdout is
            // therefore captured in a StringWriter and restored in finally, even if the click
            // throws.
            var console = Console.Out;
            var browser = new StringWriter();
            Console.SetOut(browser);
            try { game.Do("click JetBrains Mono"); }
            finally { Console.SetOut(console); }
            Assert.Contains("[browser] open https://www.jetbrains.com/lp/mono/", browser.ToString());
        }

        [Fact]
        public void Controls()
        {
            string shown = AtMenu().Do("click CONTROLS").Show();
            // Every binding label must appear as its own quoted text element.
            foreach (var text in new[] { "WASD", "MOUSE", "SHIFT (hold)", "LMB", "RMB (hold)", "SPACE", "E", "ESC", "M", "Map" })
                Assert.Contains("\"" + text + "\"", shown);
        }

        [Fact]
        public void Map()
        {
            var game = Game.Playing();
            // Reuses the scene's "Rooms" parent when one exists. Each added room gets a Floor
            // renderer centred at x = 200 or x = 230 and scaled to 20 by 20.
            var rooms = GameObject.Find("Rooms") ?? new GameObject("Rooms");
            foreach (var (name, x) in new[] { ("Test Bay", 200f), ("Secret Vault", 230f) })
            {
                var room = new GameObject(name);
                room.transform.SetParent(rooms.transform, false);
                var floor = new GameObject("Floor");
                floor.transform.SetParent(room.transform, false);
                floor.transform.position = new Vector3(x, 0f, 0f);
                floor.transform.localScale = new Vector3(20f, 0.1f, 20f);
                floor.AddComponent<MeshRenderer>();
            }
            string map = game.Do("tap m").Show();
            Assert.Contains("\"DECK MAP\"", map);
            Assert.Contains("\"Test Bay\"", map);
            // The map is expected to list Test Bay but not Secret Vault, even though both floors
            // are built the same way apart from position.
            Assert.DoesNotContain("Secret Vault", map);
            Assert.NotNull(Host.UiRoot().Q(className: "map-screen__player"));
            // The map freezes time and input just as the pause menu does.
            Assert.Equal((0f, false), TimeAndInput);
            // Escape closes the map and resumes play, and the CLOSE button does the same.
            Assert.DoesNotContain("DECK MAP", game.Do("tap escape").Show());
            Assert.Contains("\"EQUIPMENT\"", game.Show());
            Assert.Equal((1f, true), TimeAndInput);
            Assert.DoesNotContain("DECK MAP", game.Do("tap m", "click CLOSE").Show());
        }

        [Fact]
        public void GameOver()
        {
            foreach (var button in new[] { "RETRY", "MAIN MENU" })
            {
                var game = Game.Playing();
                // 1000 damage kills the player. Within 0.1 s the game-over screen appears with
                // time frozen.
                GameScene.Player.GetComponent<Health>().TakeDamage(1000f);
                Assert.Contains("\"SIGNAL LOST\"", game.Do("wait 0.1").Show());
                Assert.Equal((0f, false), TimeAndInput);
                // Both RETRY and MAIN MENU lead back to the splash.
                Assert.Contains("splash-screen__title", game.Do("click " + button).Show());
            }
        }

        [Fact]
        public void Victory()
        {
            var game = Game.Playing();
            // Victory is triggered three times to cover MAIN MENU, PLAY AGAIN and QUIT.
            HUDController.Instance.TriggerVictory();
            Assert.Contains("\"Good job. End of game. Thanks for playing.\"", game.Do("wait 0.1").Show());
            Assert.Equal((0f, false), TimeAndInput);
            Assert.Contains("main-menu__title", game.Do("click MAIN MENU").Show());
            // MAIN MENU from victory lands on the menu itself, so PLAY needs no wait. PLAY AGAIN
            // lands on the splash, hence "wait 5" before the next PLAY.
            game.Do("click PLAY");
            HUDController.Instance.TriggerVictory();
            Assert.Contains("splash-screen__title", game.Do("click PLAY AGAIN").Show());
            game.Do("wait 5", "click PLAY");
            HUDController.Instance.TriggerVictory();
            Assert.True(game.Do("click QUIT").Host.Quit);
        }

        [Fact]
        public void ToastsAndDialogs()
        {
            var game = Game.Playing().Do("wait 3");
            HUDController.ShowToast("Door jammed", ToastType.Warning);
            Assert.Contains("\"Door jammed\"", game.Do("wait 0.1").Show());
            // A warning toast carries the info-question icon class.
            Assert.NotNull(Host.UiRoot().Q(className: "toast--warning").Q(className: "icon--info-question"));
            // After 2.6 s the text is gone from the dump but the element remains with
            // toast--fade-out. Half a second later no toast element is left.
            Assert.DoesNotContain("Door jammed", game.Do("wait 2.5").Show());
            Assert.NotNull(Host.UiRoot().Q(className: "toast--fade-out"));
            game.Do("wait 0.5");
            Assert.Null(Host.UiRoot().Q(className: "toast"));

            // Each callback appends to ran, so the final string records both which callbacks fired
            // and in what order.
            string ran = "";
            HUDController.ShowConfirm("Eject?", "Sure?", () => ran += "confirm", () => ran += "cancel");
            // An open dialog clears the cursor, and closing it restores one.
            Assert.Null(Cursor.current);
            Assert.DoesNotContain("Eject?", game.Do("click CONFIRM").Show());
            Assert.NotNull(Cursor.current);
            HUDController.ShowAlert("Alert", "Hull breach", () => ran += "+ok");
            HUDController.ShowModal("Notice", "Read me").AddButton("GOT IT", () => ran += "+got");
            game.Do("click OK", "click GOT IT");
            // Only the confirm callback of the first dialog ran, followed by the alert's OK and
            // the modal's custom button.
            Assert.Equal("confirm+ok+got", ran);

            game.Do("tap escape");
            // A dialog can open over the pause menu and accepts null for its confirm action. The
            // cursor stays null afterwards because the game is still paused.
            HUDController.ShowConfirm("Leave?", "Sure?", null, () => ran = "cancel");
            game.Do("click CANCEL");
            Assert.Equal("cancel", ran);
            Assert.Null(Cursor.current);
        }

        [Fact]
        public void Show()
        {
            var game = Game.Playing();
            string hud = game.Show();
            // Exactly two lines show a bar at 100%, and a fresh game starts with zero keys and the
            // pistol equipped.
            Assert.Equal(2, hud.Split('\n').Count(l => l.Contains("bar__fill 100%")));
            foreach (var text in new[] { "#keys-count.inventory-header__count \"0\"", "\"EQUIPMENT\"", "\"Pistol\"" }) Assert.Contains(text, hud);
            string pause = game.Do("tap escape").Show();
            // The pause menu focuses RESUME first, marked by the menu-button--focused class.
            foreach (var text in new[] { "RESUME", "SETTINGS", "CONTROLS", "ABILITIES", "RESTART", "MAIN MENU", "QUIT" })
                Assert.Contains("Button.menu-button" + (text == "RESUME" ? ".menu-button--focused" : "") + " \"" + text + "\"", pause);
        }

        [Fact]
        public void EscapePausesOnlyFromGameplayAndNeverClosesTheMapAndPausesAtOnce()
        {
            // Escape on the main menu does nothing. During play with the map open, escape only
            // closes the map and does not also pause, so time keeps running.
            var game = AtMenu().Do("tap escape");
            Assert.DoesNotContain("PAUSED", game.Show());
            game.Do("click PLAY", "tap m", "tap escape");
            Assert.DoesNotContain("PAUSED", game.Show());
            Assert.DoesNotContain("DECK MAP", game.Show());
            Assert.Equal((1f, true), TimeAndInput);
        }
    }
}
