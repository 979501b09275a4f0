// Stand-in for Unity's Input System package (UnityEngine.InputSystem): InputAction with its bindings, phases and callbacks (InputAction, CallbackContext, InputActionType, InputActionPhase, InputBinding, binding syntax).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button }

    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    /// <summary>
    /// One binding of an action: a control path ("&lt;Keyboard&gt;/e", "&lt;Mouse&gt;/leftButton"),
    /// a composite ("2DVector", with no path of its own) or a part of the composite before it
    /// (name "up"/"down"/"left"/"right").
    /// </summary>
    public struct InputBinding
    {
        public string path { get; set; }
        public string name { get; set; }
        public string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }
        public override string ToString() => isPartOfComposite ? $"{name}:{path}" : path;
    }

    /// <summary>
    /// An action. While enabled, every InputSystem.Update() reads its bound controls:
    /// a Button raises started and performed when it goes down and canceled when it goes up;
    /// a Value raises started and performed when its value leaves zero, performed whenever it changes
    /// while non-zero and canceled when it returns to zero.
    /// Disabling an action in progress raises canceled.
    /// </summary>
    public class InputAction
    {
        private const float PressPoint = 0.5f;
        private readonly List<InputBinding> _bindings = new List<InputBinding>();
        private bool _enabled;
        private InputActionPhase _phase = InputActionPhase.Disabled;
        private object _value;
        private bool _pressed;
        private int _pressedUpdate = -1;
        private int _releasedUpdate = -1;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (!string.IsNullOrEmpty(binding)) AddBindingInternal(binding);
        }

        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap { get; internal set; }
        public IReadOnlyList<InputBinding> bindings => _bindings;
        public bool enabled => _enabled;
        public InputActionPhase phase => _phase;
        /// <summary>Controls the bindings currently resolve to.</summary>
        public IReadOnlyList<InputControl> controls =>
            _bindings.Where(b => !b.isComposite).Select(b => InputSystem.FindControl(b.path)).Where(c => c != null).ToList();

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        // ---- setup (public through InputActionSetupExtensions) ----

        internal int AddBindingInternal(string path)
        {
            _bindings.Add(new InputBinding { path = path, action = name });
            return _bindings.Count - 1;
        }

        internal int AddCompositeInternal(string composite)
        {
            _bindings.Add(new InputBinding { path = composite, name = composite, action = name, isComposite = true });
            return _bindings.Count - 1;
        }

        /// <summary>Inserts a part right after the composite's existing parts.</summary>
        internal void AddCompositePart(int compositeIndex, string partName, string path)
        {
            int at = compositeIndex + 1;
            while (at < _bindings.Count && _bindings[at].isPartOfComposite) at++;
            _bindings.Insert(at, new InputBinding { path = path, name = partName, action = name, isPartOfComposite = true });
        }

        internal void RenameBinding(int index, string bindingName)
        {
            var b = _bindings[index];
            b.name = bindingName;
            _bindings[index] = b;
        }

        // ---- enabling ----

        public void Enable()
        {
            if (_enabled) return;
            _enabled = true;
            _phase = InputActionPhase.Waiting;
            object value = ComputeValue(out float magnitude);
            if (type == InputActionType.Button)
            {
                // A button already held when the action is enabled does not trigger until pressed again.
                _pressed = magnitude >= PressPoint;
                _value = value;
            }
            else
            {
                // Values check the controls' current state at the next update.
                _pressed = false;
                _value = null;
            }
            InputSystem.OnActionEnabled(this);
        }

        public void Disable()
        {
            if (!_enabled) return;
            _enabled = false;
            InputSystem.OnActionDisabled(this);
            bool inProgress = _phase == InputActionPhase.Started || _phase == InputActionPhase.Performed;
            _pressed = false;
            _value = null;
            if (inProgress)
            {
                _phase = InputActionPhase.Canceled;
                Raise(canceled, nameof(canceled), null);
            }
            _phase = InputActionPhase.Disabled;
        }

        // ---- polling ----

        /// <summary>True while the bound control is actuated past the press point (0.5).</summary>
        public bool IsPressed() => _enabled && _pressed;
        public bool WasPressedThisFrame() => _enabled && _pressedUpdate == InputSystem.updateCount;
        public bool WasReleasedThisFrame() => _enabled && _releasedUpdate == InputSystem.updateCount;

        /// <summary>The current value (default while disabled). Button values are floats; the WASD composite gives Vector2.</summary>
        public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(_enabled ? _value : null, this);


        // ---- display ----

        /// <summary>All bindings as display text, joined with " | "; a composite shows its parts joined with "/" (e.g. "W/A/S/D").</summary>
        public string GetBindingDisplayString()
        {
            var parts = new List<string>();
            for (int i = 0; i < _bindings.Count; i++)
            {
                if (_bindings[i].isPartOfComposite) continue;
                parts.Add(GetBindingDisplayString(i));
            }
            return string.Join(" | ", parts.Where(p => p.Length > 0));
        }

        /// <summary>The display text of one binding; for a composite, of its parts.</summary>
        public string GetBindingDisplayString(int bindingIndex)
        {
            var binding = _bindings[bindingIndex];
            if (!binding.isComposite) return DisplayOfPath(binding.path);
            var parts = new List<string>();
            for (int i = bindingIndex + 1; i < _bindings.Count && _bindings[i].isPartOfComposite; i++)
                parts.Add(DisplayOfPath(_bindings[i].path));
            return string.Join("/", parts);
        }

        private static string DisplayOfPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return "";
            int slash = path.LastIndexOf('/');
            return InputControlNames.Display(slash >= 0 ? path.Substring(slash + 1) : path);
        }

        public override string ToString() => actionMap != null ? $"{actionMap.name}/{name}" : name;

        // ---- evaluation (called by InputSystem.Update) ----

        internal void Evaluate()
        {
            object value = ComputeValue(out float magnitude);
            bool pressed = magnitude >= PressPoint;
            if (pressed && !_pressed) _pressedUpdate = InputSystem.updateCount;
            if (!pressed && _pressed) _releasedUpdate = InputSystem.updateCount;
            bool wasPressed = _pressed;
            _pressed = pressed;
            object previous = _value;
            _value = value;

            switch (type)
            {
                case InputActionType.Button:
                    if (pressed && !wasPressed)
                    {
                        _phase = InputActionPhase.Started;
                        Raise(started, nameof(started), value);
                        if (!_enabled) return;
                        _phase = InputActionPhase.Performed;
                        Raise(performed, nameof(performed), value);
                    }
                    else if (!pressed && wasPressed && _phase == InputActionPhase.Performed)
                    {
                        _phase = InputActionPhase.Canceled;
                        Raise(canceled, nameof(canceled), value);
                        if (_enabled) _phase = InputActionPhase.Waiting;
                    }
                    break;

                case InputActionType.Value:
                    if (Equals(previous, value) && previous != null) return;
                    if (magnitude > 0f)
                    {
                        if (_phase == InputActionPhase.Waiting)
                        {
                            _phase = InputActionPhase.Started;
                            Raise(started, nameof(started), value);
                            if (!_enabled) return;
                        }
                        _phase = InputActionPhase.Performed;
                        Raise(performed, nameof(performed), value);
                    }
                    else if (_phase == InputActionPhase.Started || _phase == InputActionPhase.Performed)
                    {
                        _phase = InputActionPhase.Canceled;
                        Raise(canceled, nameof(canceled), value);
                        if (_enabled) _phase = InputActionPhase.Waiting;
                    }
                    break;
            }
        }

        /// <summary>The value of the binding with the largest actuation (Vector2 for composites and the pointer, float for buttons).</summary>
        private object ComputeValue(out float magnitude)
        {
            object best = null;
            magnitude = 0f;
            for (int i = 0; i < _bindings.Count; i++)
            {
                var binding = _bindings[i];
                if (binding.isPartOfComposite) continue;
                object value;
                float mag;
                if (binding.isComposite)
                {
                    value = CompositeValue(i);
                    if (value == null) continue;
                    mag = ((Vector2)value).magnitude;
                }
                else
                {
                    var control = InputSystem.FindControl(binding.path);
                    if (control == null) continue;
                    value = control.ValueObject;
                    mag = control.Magnitude;
                }
                if (best == null || mag > magnitude) { best = value; magnitude = mag; }
            }
            return best ?? (type == InputActionType.Button ? (object)0f : null);
        }

        /// <summary>"2DVector"/"Dpad": (right - left, up - down), normalized when longer than 1 (diagonals).</summary>
        private object CompositeValue(int index)
        {
            string composite = _bindings[index].path;
            if (!string.Equals(composite, "2DVector", StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(composite, "Dpad", StringComparison.OrdinalIgnoreCase)) return null;
            float x = 0f, y = 0f;
            for (int i = index + 1; i < _bindings.Count && _bindings[i].isPartOfComposite; i++)
            {
                var control = InputSystem.FindControl(_bindings[i].path);
                float v = control != null ? control.Magnitude : 0f;
                switch (_bindings[i].name?.ToLowerInvariant())
                {
                    case "up": y += v; break;
                    case "down": y -= v; break;
                    case "right": x += v; break;
                    case "left": x -= v; break;
                }
            }
            x = Mathf.Clamp(x, -1f, 1f);
            y = Mathf.Clamp(y, -1f, 1f);
            var result = new Vector2(x, y);
            return result.magnitude > 1f ? result.normalized : result;
        }

        private void Raise(Action<CallbackContext> handlers, string which, object value)
        {
            if (handlers == null) return;
            var context = new CallbackContext(this, _phase, value);
            foreach (Action<CallbackContext> handler in handlers.GetInvocationList())
            {
                // As in the Input System, an exception in one callback is logged and the others still run.
                try { handler(context); }
                catch (Exception e)
                {
                    Debug.LogError($"{e.GetType().Name} while executing '{which}' callbacks of '{this}'");
                    Debug.LogException(e);
                }
            }
        }

        internal static TValue Convert<TValue>(object value, InputAction action) where TValue : struct
        {
            switch (value)
            {
                case null: return default;
                case TValue v: return v;
            }
            if (typeof(TValue) == typeof(float))
            {
                if (value is Vector2 v2) return (TValue)(object)v2.magnitude;
                if (value is bool b) return (TValue)(object)(b ? 1f : 0f);
            }
            if (typeof(TValue) == typeof(bool))
            {
                if (value is float f) return (TValue)(object)(f >= PressPoint);
                if (value is Vector2 v2) return (TValue)(object)(v2.magnitude >= PressPoint);
            }
            throw new InvalidOperationException(
                $"Cannot read value of type '{typeof(TValue).Name}' from action '{action}' whose value is of type '{value.GetType().Name}'");
        }

        /// <summary>What a callback receives: the action, the phase it is in and the value at that moment.</summary>
        public struct CallbackContext
        {
            private readonly object _value;

            internal CallbackContext(InputAction action, InputActionPhase phase, object value)
            {
                this.action = action;
                this.phase = phase;
                _value = value;
            }

            public InputAction action { get; }
            public InputActionPhase phase { get; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;
            public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(_value, action);
            public override string ToString() => $"{{ action={action} phase={phase} value={_value} }}";
        }
    }
}
