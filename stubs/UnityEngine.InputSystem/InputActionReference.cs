// Stand-in for Unity's Input System package (UnityEngine.InputSystem): InputActionReference, the asset that points a component's field at one action.
namespace UnityEngine.InputSystem
{
    public class InputActionReference : ScriptableObject
    {
        private InputAction _action;

        public InputAction action => _action;
        public InputActionAsset asset => _action?.actionMap?.asset;

        /// <summary>A reference to the given action (named "Map/Action").</summary>
        public static InputActionReference Create(InputAction action)
        {
            var reference = CreateInstance<InputActionReference>();
            reference.Set(action);
            return reference;
        }

        public void Set(InputAction action)
        {
            _action = action;
            name = action == null ? "" : action.actionMap != null ? $"{action.actionMap.name}/{action.name}" : action.name;
        }

        public override string ToString() => _action?.ToString() ?? base.ToString();
    }
}
