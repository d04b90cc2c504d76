// Stand-in for the Input System's InputAction: a button that is pressed and released, or a value
// (a Vector2) that is set; started, performed and canceled tell its listeners.
using System;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        private readonly InputActionType _type;
        private readonly InputDevice _device;
        private Vector2 _value;
        private bool _pressed;
        private int _pressedFrame = -1;

        internal string name { get; }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction(string name, InputActionType type, InputDevice device)
        {
            this.name = name;
            _type = type;
            _device = device;
        }

        /// <summary>
        /// The control that last moved the action; its device is the one the action is bound to.
        /// </summary>
        public InputControl activeControl => _pressed || _value != Vector2.zero ? new InputControl(_device ?? Keyboard.current) : null;

        public bool IsPressed() => _pressed;

        /// <summary>
        /// A press between frames counts for the frame that runs next.
        /// </summary>
        public bool WasPressedThisFrame() => _pressedFrame == Time.frameCount;

        public T ReadValue<T>() where T : struct
        {
            object value = _type == InputActionType.Value ? _value : (object)(_pressed ? 1f : 0f);
            return value is T typed ? typed : default;
        }

        public void Press()
        {
            if (_pressed)
                return;
            _pressed = true;
            _pressedFrame = Time.frameCount + 1;
            Raise(started);
            Raise(performed);
        }

        public void Release()
        {
            if (_type == InputActionType.Value)
            {
                SetValue(Vector2.zero);
                return;
            }
            if (!_pressed)
                return;
            _pressed = false;
            Raise(canceled);
        }

        /// <summary>
        /// Setting a value action starts and performs it; setting it back to zero cancels it.
        /// </summary>
        public void SetValue(Vector2 value)
        {
            bool wasZero = _value == Vector2.zero;
            _value = value;
            if (value == Vector2.zero)
            {
                if (!wasZero)
                    Raise(canceled);
                return;
            }
            if (wasZero)
                Raise(started);
            Raise(performed);
        }

        /// <summary>
        /// A listener that throws is logged, as the Input System does, and the others still run.
        /// </summary>
        private void Raise(Action<CallbackContext> callbacks)
        {
            if (callbacks == null)
                return;
            foreach (Action<CallbackContext> callback in callbacks.GetInvocationList())
                EngineLoop.Guard(() => callback(new CallbackContext()));
        }

        public readonly struct CallbackContext
        {
        }
    }
}
