/*
 * Drives the game from typed commands. The constructor resets the engine, adds a keyboard and
 * mouse, mirrors log messages to the output and starts with the registered scene. Execute splits
 * each line into a command and its argument, and Run turns that into input followed by fixed-step
 * frames, so every command advances game time. Pressed keys and mouse presses are also forwarded
 * to UI Toolkit elements, and Show reads the live scene back as text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

namespace ProtocolX14.Example
{
    /// <summary>
    /// Does the Unity player's part: loads the game's scene, runs frames at 60 per second of game
    /// time and feeds them the typed input commands.
    /// </summary>
    public sealed class Host
    {
        /// <summary>
        /// One frame is 1/60 s, about 0.0167; Wait converts seconds into a count of these.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        private readonly TextWriter _out;

        public Host(TextWriter output)
        {
            _out = output;
            Engine.Reset();
            InputSystem.AddDevice<Keyboard>();
            InputSystem.AddDevice<Mouse>();
            Application.logMessageReceived -= Print;
            Application.logMessageReceived += Print;
            // The scene builder is registered before Start is called.
            Engine.RegisterScene(GameScene.Build);
            Engine.Start();
        }

        public bool Quit => Engine.QuitRequested;

        private void Print(string message, string stackTrace, LogType type) =>
            _out.WriteLine(type == LogType.Log ? message : $"[{type}] {message}");

        public void Frames(int count)
        {
            // The loop stops early once the engine asks to quit, even partway through the count.
            for (int i = 0; i < count && !Quit; i++) Engine.Frame(FrameTime);
        }

        /// <summary>
        /// Rounds to the nearest frame count and never goes below one: 0.5 s gives 30 frames, and
        /// 0.001 s rounds to 0 and becomes 1.
        /// </summary>
        public void Wait(float seconds) => Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime)));

        /// <summary>Runs one typed command; false when the program should end.</summary>
        public bool Execute(string line)
        {
            // Splits at the first space only, so "mouse 100 200" gives the command mouse and the
            // argument "100 200"; a blank line runs nothing.
            string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return !Quit;
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            // Bad arguments are reported and the session goes on. "mouse 100" has one number, so
            // xy[1] throws IndexOutOfRangeException, and a non-number makes float.Parse throw
            // FormatException.
            try
            {
                return Run(parts[0].ToLowerInvariant(), arg);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                _out.WriteLine($"bad command '{line.Trim()}': {e.Message}");
                return !Quit;
            }
        }

        private bool Run(string command, string arg)
        {
            switch (command)
            {
                // The key reaches the UI only after a frame has run with it held down, so tap
                // costs two frames.
                case "press": Keyboard.current.Press(arg); Frames(1); KeyToUi(arg); break;
                case "release": Keyboard.current.Release(arg); Frames(1); break;
                case "tap": Keyboard.current.Press(arg); Frames(1); KeyToUi(arg); Keyboard.current.Release(arg); Frames(1); break;
                case "mouse":
                    float[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                    Mouse.current.SetPosition(new Vector2(xy[0], xy[1]));
                    Frames(1);
                    break;
                case "lmb":
                case "rmb":
                    string button = command == "lmb" ? "left" : "right";
                    // Any argument other than down releases the button.
                    if (arg == "down") Mouse.current.Press(button); else Mouse.current.Release(button);
                    Frames(1);
                    if (arg == "down") PointerToUi(command == "lmb" ? 0 : 1);
                    break;
                case "click":
                    if (!UIToolkitHost.Click(arg)) _out.WriteLine($"no visible button '{arg}'");
                    Frames(1);
                    break;
                case "set":
                    int eq = arg.IndexOf('=');
                    // The label is the text before the first '=' and the value is the trimmed text
                    // after it; without an '=' only the usage line is printed.
                    string problem = eq < 0 ? "usage: set LABEL = VALUE" : UIToolkitHost.Set(arg[..eq], arg[(eq + 1)..].Trim());
                    if (problem != null) _out.WriteLine(problem);
                    Frames(1);
                    break;
                case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "show": _out.Write(Show()); break;
                // Quit ends the session regardless of the engine's quit flag.
                case "quit": return false;
                default: _out.WriteLine($"unknown command '{command}'"); break;
            }
            return !Quit;
        }

        /// <summary>The UI hears a pressed key too, as KeyDown on its focused element when that is shown.</summary>
        private static void KeyToUi(string key)
        {
            var focused = UiRoot()?.panel?.focusController.focusedElement as VisualElement;
            // Enum.IsDefined rejects numeric strings such as "999" that TryParse accepts, so only
            // named KeyCodes are sent.
            if (focused != null && UIToolkitHost.IsShown(focused) && Enum.TryParse(key, true, out KeyCode code) && Enum.IsDefined(code))
                UIToolkitHost.SendKeyDown(focused, code);
        }

        /// <summary>A mouse button going down sends PointerDown to the topmost shown element under the pointer.</summary>
        private static void PointerToUi(int button)
        {
            Vector2 m = Mouse.current.position.ReadValue();
            // Input System mouse y counts up from the bottom while UI Toolkit counts down from the
            // top: on a 1080-high screen, y 1000 becomes 80.
            var at = new Vector2(m.x, Screen.height - m.y);
            VisualElement hit = null;
            // Every matching element overwrites hit, so the last one in root and query order wins
            // and is taken as the topmost.
            foreach (var root in UIToolkitHost.Roots)
                foreach (var e in root.Query<VisualElement>().ToList())
                    if (e.pickingMode == PickingMode.Position && UIToolkitHost.IsShown(e) && e.worldBound.Contains(at)) hit = e;
            if (hit == null) return;
            // The pooled event is released when the using scope ends.
            using var down = PointerDownEvent.GetPooled();
            down.position = at;
            down.button = button;
            hit.SendEvent(down);
        }

        public static VisualElement UiRoot() => UnityEngine.Object.FindFirstObjectByType<UI.HUDController>()?.GetComponent<UIDocument>().rootVisualElement;

        /// <summary>The visible UI as text, then the player's state (facing: yaw in degrees), the enemies, the damaging zones and rounds in flight, the screen's vignette, the cursor and the sounds playing.</summary>
        public string Show()
        {
            var sb = new StringBuilder();
            var root = UiRoot();
            if (root != null) sb.Append(UIToolkitHost.Describe(root));
            // The HUD root is described first, then every other document, skipping the HUD so it
            // is not printed twice.
            foreach (var doc in UnityEngine.Object.FindObjectsByType<UIDocument>(FindObjectsSortMode.None))
                if (doc.rootVisualElement != root) sb.Append(UIToolkitHost.Describe(doc.rootVisualElement));
            var player = GameObject.FindWithTag("Player");
            if (player != null && player.TryGetComponent(out Health health))
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "player: health {0:0.#}/{1:0.#} armour {2:0.#} position {3} facing {4:0}°",
                    health.CurrentHealth, health.MaxHealth, health.CurrentArmor, player.transform.position, player.transform.eulerAngles.y));
            var foes = UnityEngine.Object.FindObjectsByType<Enemy.Enemy>(FindObjectsSortMode.None);
            if (foes.Length > 0) sb.AppendLine("enemies: " + string.Join(", ", foes.Select(e => string.Format(CultureInfo.InvariantCulture,
                "{0} {1} health {2:0.#}", e.EnemyName, e.transform.position, e.GetComponent<Health>().CurrentHealth))));
            // Only zones whose collider is enabled count as hazards.
            var zones = UnityEngine.Object.FindObjectsByType<HarmZone>(FindObjectsSortMode.None).Where(z => z.GetComponent<Collider>().enabled)
                .Select(z => z.transform.root.name + " " + z.transform.position).ToList();
            int rounds = UnityEngine.Object.FindObjectsByType<Weapons.BaseProjectile>(FindObjectsSortMode.None).Length;
            if (zones.Count > 0 || rounds > 0) sb.AppendLine("hazards: " + string.Join(", ", zones.Append(rounds + " rounds in flight")));
            // Vignette colour channels are scaled to 0..255 and printed as hex, e.g. pure red
            // prints #FF0000.
            if (GameScene.ScreenProfile != null && GameScene.ScreenProfile.TryGet(out UnityEngine.Rendering.Universal.Vignette vignette))
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "screen: vignette {0:0.00} #{1:X2}{2:X2}{3:X2}", vignette.intensity.value,
                    Mathf.RoundToInt(vignette.color.value.r * 255f), Mathf.RoundToInt(vignette.color.value.g * 255f), Mathf.RoundToInt(vignette.color.value.b * 255f)));
            var cursor = Cursor.current;
            sb.AppendLine("cursor: " + (cursor == null ? "system" : $"{(string.IsNullOrEmpty(cursor.name) ? "made at runtime" : cursor.name)} {cursor.width}x{cursor.height}"));
            sb.AppendLine("sounds: " + string.Join(", ", AudioSource.Playing()));
            return sb.ToString();
        }
    }
}
