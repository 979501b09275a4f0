// Stand-in for Unity's Input System package (UnityEngine.InputSystem): InputActionAsset, the asset holding the action maps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> _maps = new List<InputActionMap>();

        public bool enabled => _maps.Any(m => m.enabled);

        /// <summary>The map with this name (case-insensitive), or null.</summary>
        public InputActionMap FindActionMap(string nameOrId) =>
            _maps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));

        /// <summary>"Map/Action" looks in that map; a bare action name looks in every map, in order.</summary>
        public InputAction FindAction(string actionNameOrId)
        {
            InputAction action = null;
            if (actionNameOrId != null)
            {
                int slash = actionNameOrId.IndexOf('/');
                if (slash >= 0)
                    action = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
                else
                    action = _maps.Select(m => m.FindAction(actionNameOrId)).FirstOrDefault(a => a != null);
            }
            return action;
        }

        public void Enable() { foreach (var m in _maps) m.Enable(); }
        public void Disable() { foreach (var m in _maps) m.Disable(); }

        internal void AddActionMapInternal(InputActionMap map)
        {
            if (map == null) throw new ArgumentNullException(nameof(map));
            if (map.asset != null) throw new InvalidOperationException($"Map '{map.name}' already belongs to an asset.");
            if (FindActionMap(map.name) != null) throw new InvalidOperationException($"Asset already has a map '{map.name}'.");
            map.asset = this;
            _maps.Add(map);
        }
    }
}
