// Stand-in for Unity's Input System package (UnityEngine.InputSystem): the controls of devices (ButtonControl, KeyControl, Vector2Control).
namespace UnityEngine.InputSystem.Controls
{
    /// <summary>A button: pressed or not, with this-frame press and release flags.</summary>
    public class ButtonControl : InputControl
    {
        private bool _pressed;
        private int _pressedUpdate = -1;
        private int _releasedUpdate = -1;

        public ButtonControl(string name) : base(name) { }

        /// <summary>True in the update in which the button went down (also if it went up again in it).</summary>
        public bool wasPressedThisFrame => _pressedUpdate == InputSystem.updateCount;
        public float ReadValue() => _pressed ? 1f : 0f;

        internal override object ValueObject => ReadValue();
        internal override float Magnitude => ReadValue();

        internal override void Apply(object value)
        {
            bool down = (bool)value;
            if (down == _pressed) return;
            _pressed = down;
            if (down) _pressedUpdate = InputSystem.updateCount;
            else _releasedUpdate = InputSystem.updateCount;
        }
    }

    /// <summary>A keyboard key.</summary>
    public class KeyControl : ButtonControl
    {
        public KeyControl(string name) : base(name) { }
    }

    /// <summary>A two-dimensional value such as the pointer position in screen pixels.</summary>
    public class Vector2Control : InputControl
    {
        private Vector2 _value;

        public Vector2Control(string name) : base(name) { }

        public Vector2 ReadValue() => _value;

        internal override object ValueObject => _value;
        internal override float Magnitude => _value.magnitude;
        internal override void Apply(object value) => _value = (Vector2)value;
    }
}
