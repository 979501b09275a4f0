// Stand-in for Unity's Input System package (UnityEngine.InputSystem): InputActionMap, a named group of actions enabled and disabled together.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputActionMap
    {
        private readonly List<InputAction> _actions = new List<InputAction>();

        public InputActionMap(string name = null) { this.name = name; }

        public string name { get; }
        public InputActionAsset asset { get; internal set; }
        public IReadOnlyList<InputAction> actions => _actions;
        /// <summary>True while any action of the map is enabled.</summary>
        public bool enabled => _actions.Any(a => a.enabled);

        /// <summary>The action with this name (case-insensitive), or null.</summary>
        public InputAction FindAction(string actionNameOrId) =>
            _actions.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));

        public void Enable() { foreach (var a in _actions) a.Enable(); }
        public void Disable() { foreach (var a in _actions) a.Disable(); }

        internal InputAction AddActionInternal(string actionName, InputActionType type, string binding)
        {
            if (string.IsNullOrEmpty(actionName)) throw new ArgumentException("An action needs a name.", nameof(actionName));
            if (FindAction(actionName) != null) throw new InvalidOperationException($"Map '{name}' already has an action '{actionName}'.");
            var action = new InputAction(actionName, type, binding) { actionMap = this };
            _actions.Add(action);
            return action;
        }

        public override string ToString() => asset != null ? $"{asset.name}:{name}" : name;
    }
}
