// Stand-in for Unity's Input System package (UnityEngine.InputSystem): the Keyboard device, whose keys the host presses and releases by Input System key name.
using System;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// The keyboard. <see cref="current"/> is null until the host calls InputSystem.AddDevice&lt;Keyboard&gt;().
    /// Keys are named as in Input System binding paths: "a".."z", "0".."9", "space", "enter", "tab",
    /// "escape", "backspace", "leftShift", "rightShift", "leftCtrl", "rightCtrl", "leftAlt", "rightAlt",
    /// "upArrow", "downArrow", "leftArrow", "rightArrow", "f1".."f12", punctuation keys, etc.
    /// </summary>
    public class Keyboard : InputDevice
    {
        private static readonly string[] KeyNames =
        {
            "space", "enter", "tab", "escape", "backspace", "backquote", "quote", "semicolon", "comma", "period",
            "slash", "backslash", "leftBracket", "rightBracket", "minus", "equals",
            "leftShift", "rightShift", "leftAlt", "rightAlt", "leftCtrl", "rightCtrl", "leftMeta", "rightMeta", "capsLock",
            "upArrow", "downArrow", "leftArrow", "rightArrow", "insert", "delete", "home", "end", "pageUp", "pageDown",
            "numpadEnter",
        };

        public static Keyboard current { get; private set; }

        public Keyboard()
        {
            name = "Keyboard";
            for (char c = 'a'; c <= 'z'; c++) Add(new KeyControl(c.ToString()));
            for (char c = '0'; c <= '9'; c++) AddAlias("digit" + c, Add(new KeyControl(c.ToString())));
            for (int i = 1; i <= 12; i++) Add(new KeyControl("f" + i));
            foreach (var key in KeyNames) Add(new KeyControl(key));
            AddAlias("return", this["enter"]);
            AddAlias("esc", this["escape"]);
        }

        /// <summary>The key with this Input System name (case-insensitive); throws if there is none.</summary>
        public KeyControl this[string keyName] =>
            TryGetChildControl(keyName) as KeyControl ?? throw new ArgumentException($"Unknown key '{keyName}'.", nameof(keyName));

        public KeyControl mKey => this["m"];
        public KeyControl escapeKey => this["escape"];

        /// <summary>Host: the key goes down at the next InputSystem.Update().</summary>
        public void Press(string keyName) => InputSystem.Queue(this[keyName], true);

        /// <summary>Host: the key goes up at the next InputSystem.Update().</summary>
        public void Release(string keyName) => InputSystem.Queue(this[keyName], false);

        public override void MakeCurrent() => current = this;
        internal override void OnRemoved() { if (current == this) current = null; }
    }
}
