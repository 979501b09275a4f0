// Stand-in for Unity's Input System package (UnityEngine.InputSystem): the Mouse device (pointer position in screen pixels, left/right/middle buttons) driven by the host.
using System;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// The mouse. <see cref="current"/> is null until the host calls InputSystem.AddDevice&lt;Mouse&gt;().
    /// Controls: "position", "leftButton", "rightButton", "middleButton".
    /// </summary>
    public class Mouse : InputDevice
    {
        public static Mouse current { get; private set; }

        public Mouse()
        {
            name = "Mouse";
            position = Add(new Vector2Control("position"));
            leftButton = Add(new ButtonControl("leftButton"));
            rightButton = Add(new ButtonControl("rightButton"));
            middleButton = Add(new ButtonControl("middleButton"));
        }

        /// <summary>Pointer position in screen pixels, origin at the bottom left.</summary>
        public Vector2Control position { get; }
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }

        /// <summary>Host: the pointer moves there at the next InputSystem.Update().</summary>
        public void SetPosition(Vector2 screenPosition) => InputSystem.Queue(position, screenPosition);

        /// <summary>Host: "left", "right" or "middle" (or the control name, e.g. "leftButton") goes down at the next update.</summary>
        public void Press(string button) => InputSystem.Queue(Button(button), true);

        /// <summary>Host: the button goes up at the next InputSystem.Update().</summary>
        public void Release(string button) => InputSystem.Queue(Button(button), false);

        private ButtonControl Button(string button) =>
            TryGetChildControl(button) as ButtonControl ?? TryGetChildControl(button + "Button") as ButtonControl
            ?? throw new ArgumentException($"Unknown mouse button '{button}'.", nameof(button));

        public override void MakeCurrent() => current = this;
        internal override void OnRemoved() { if (current == this) current = null; }
    }
}
