// Stand-in for the Input System's InputActionAsset: named actions that the host part presses,
// holds, releases and sets.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        [SerializeField] private List<InputAction> _actions = new List<InputAction>();

        public InputAction this[string actionName] => _actions.Find(a => a.name == actionName)
            ?? throw new KeyNotFoundException($"No input action named '{actionName}'.");

        public InputAction AddAction(string actionName, InputActionType type, InputDevice device = null)
        {
            var action = new InputAction(actionName, type, device);
            _actions.Add(action);
            return action;
        }
    }

    public enum InputActionType
    {
        Button,
        Value
    }
}
