// Stand-in for Unity's Input System package (UnityEngine.InputSystem): InputActionSetupExtensions, building maps, actions and bindings in code (AddActionMap, AddAction, AddBinding, AddCompositeBinding().With()).
namespace UnityEngine.InputSystem
{
    public static class InputActionSetupExtensions
    {
        /// <summary>Adds a new map with this name to the asset.</summary>
        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            var map = new InputActionMap(name);
            asset.AddActionMapInternal(map);
            return map;
        }

        /// <summary>Adds an existing map (not yet in an asset) to the asset.</summary>
        public static void AddActionMap(this InputActionAsset asset, InputActionMap map) => asset.AddActionMapInternal(map);

        /// <summary>Adds an action, optionally with one binding path such as "&lt;Keyboard&gt;/e".</summary>
        public static InputAction AddAction(this InputActionMap map, string name,
            InputActionType type = InputActionType.Value, string binding = null) =>
            map.AddActionInternal(name, type, binding);

        /// <summary>Adds a binding to a control path such as "&lt;Mouse&gt;/leftButton".</summary>
        public static BindingSyntax AddBinding(this InputAction action, string path) =>
            new BindingSyntax(action, action.AddBindingInternal(path));

        /// <summary>Adds a composite, e.g. "2DVector"; its parts are added with With("Up", "&lt;Keyboard&gt;/w") and so on.</summary>
        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite) =>
            new CompositeSyntax(action, action.AddCompositeInternal(composite));

        /// <summary>Returned by AddBinding, to name the binding.</summary>
        public struct BindingSyntax
        {
            private readonly InputAction _action;
            private readonly int _index;
            internal BindingSyntax(InputAction action, int index) { _action = action; _index = index; }
            public InputBinding binding => _action.bindings[_index];
        }

        /// <summary>Returned by AddCompositeBinding: With(part, path) adds a part such as ("Up", "&lt;Keyboard&gt;/w").</summary>
        public struct CompositeSyntax
        {
            private readonly InputAction _action;
            private readonly int _index;
            internal CompositeSyntax(InputAction action, int index) { _action = action; _index = index; }
            public int bindingIndex => _index;
            public CompositeSyntax With(string name, string binding)
            {
                _action.AddCompositePart(_index, name, binding);
                return this;
            }
        }
    }
}
