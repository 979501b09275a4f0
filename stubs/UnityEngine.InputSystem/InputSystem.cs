// Stand-in for Unity's Input System package (UnityEngine.InputSystem): the InputSystem entry point (devices, project-wide actions, the per-frame update) and the InputDevice/InputControl bases.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// The input system. Host side: <see cref="AddDevice{T}"/> creates a device and makes it current
    /// (Keyboard.current / Mouse.current stay null until then); the host presses, releases and moves
    /// controls on the devices, and those changes are queued until the engine loop calls
    /// <see cref="Update"/> at the start of a frame. Update applies the queued changes in order and,
    /// after each one, lets every enabled action look at its bindings and raise its callbacks.
    /// </summary>
    public static class InputSystem
    {
        private static readonly List<(InputControl control, object value)> s_queue = new List<(InputControl, object)>();
        private static readonly List<InputAction> s_enabledActions = new List<InputAction>();
        private static readonly List<InputDevice> s_devices = new List<InputDevice>();
        private static InputActionAsset s_actions;

        /// <summary>Number of updates run so far; "this frame" means "in the latest update".</summary>
        internal static int updateCount { get; private set; }

        public static IReadOnlyList<InputDevice> devices => s_devices;

        /// <summary>
        /// The project-wide actions. Setting a new asset disables the previous one and enables the
        /// new one, as the project-wide actions are enabled when they are set up.
        /// </summary>
        public static InputActionAsset actions
        {
            get => s_actions;
            set
            {
                if (ReferenceEquals(s_actions, value)) return;
                s_actions?.Disable();
                s_actions = value;
                s_actions?.Enable();
            }
        }

        /// <summary>Creates a device of type T, adds it and makes it the current one of its kind.</summary>
        public static T AddDevice<T>() where T : InputDevice, new()
        {
            var device = new T();
            s_devices.Add(device);
            device.MakeCurrent();
            return device;
        }


        /// <summary>
        /// Applies the changes queued since the last update, one at a time, updating the
        /// controls' this-frame flags and raising started/performed/canceled on enabled actions.
        /// </summary>
        public static void Update()
        {
            updateCount++;
            var events = s_queue.ToArray();
            s_queue.Clear();
            foreach (var (control, value) in events)
            {
                if (!s_devices.Contains(control.device)) continue;
                control.Apply(value);
                EvaluateActions();
            }
            // Actions enabled since the last update check their controls' current state.
            EvaluateActions();
        }

        internal static void Queue(InputControl control, object value) => s_queue.Add((control, value));

        internal static void OnActionEnabled(InputAction action)
        {
            if (!s_enabledActions.Contains(action)) s_enabledActions.Add(action);
        }

        internal static void OnActionDisabled(InputAction action) => s_enabledActions.Remove(action);

        private static void EvaluateActions()
        {
            // A callback may enable or disable actions, so walk a snapshot.
            foreach (var action in s_enabledActions.ToArray())
                if (action.enabled) action.Evaluate();
        }

        /// <summary>Finds the control a binding path such as "&lt;Keyboard&gt;/e" names on the current devices.</summary>
        internal static InputControl FindControl(string path)
        {
            if (string.IsNullOrEmpty(path) || path[0] != '<') return null;
            int close = path.IndexOf('>');
            if (close < 0 || close + 2 > path.Length || path[close + 1] != '/') return null;
            string layout = path.Substring(1, close - 1);
            string control = path.Substring(close + 2);
            InputDevice device =
                string.Equals(layout, "Keyboard", StringComparison.OrdinalIgnoreCase) ? Keyboard.current :
                string.Equals(layout, "Mouse", StringComparison.OrdinalIgnoreCase) ? Mouse.current : null;
            return device?.TryGetChildControl(control);
        }
    }

    /// <summary>A device: a named set of controls.</summary>
    public abstract class InputDevice
    {
        private readonly Dictionary<string, InputControl> _controls = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);

        public string name { get; protected set; }

        protected T Add<T>(T control) where T : InputControl
        {
            control.device = this;
            _controls[control.name] = control;
            return control;
        }

        protected void AddAlias(string alias, InputControl control) => _controls[alias] = control;

        /// <summary>The control with this name (Input System control names, case-insensitive), or null.</summary>
        public InputControl TryGetChildControl(string controlName) =>
            controlName != null && _controls.TryGetValue(controlName, out var c) ? c : null;

        public abstract void MakeCurrent();
        internal abstract void OnRemoved();
    }

    /// <summary>A control of a device (a key, a button, the pointer position).</summary>
    public abstract class InputControl
    {
        protected InputControl(string name) { this.name = name; }

        public string name { get; }
        public InputDevice device { get; internal set; }
        public string path => $"/{device?.name}/{name}";

        /// <summary>Display name, e.g. "E", "Left Shift", "Left Button".</summary>
        public string displayName => InputControlNames.Display(name);

        internal abstract object ValueObject { get; }
        internal abstract float Magnitude { get; }
        internal abstract void Apply(object value);
        public override string ToString() => path;
    }

    internal static class InputControlNames
    {
        /// <summary>"e" gives "E", "leftShift" gives "Left Shift", "f1" gives "F1".</summary>
        internal static string Display(string controlName)
        {
            if (string.IsNullOrEmpty(controlName)) return "";
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < controlName.Length; i++)
            {
                char ch = controlName[i];
                if (i == 0) { sb.Append(char.ToUpperInvariant(ch)); continue; }
                if (char.IsUpper(ch) && char.IsLower(controlName[i - 1])) sb.Append(' ');
                sb.Append(ch);
            }
            return sb.ToString();
        }
    }
}
