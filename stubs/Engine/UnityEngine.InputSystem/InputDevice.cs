// Stand-ins for the Input System's devices and controls: the mouse and the keyboard that actions
// are bound to.
namespace UnityEngine.InputSystem
{
    public class InputDevice
    {
    }

    public class Mouse : InputDevice
    {
        public static Mouse current { get; } = new Mouse();
    }

    internal class Keyboard : InputDevice
    {
        public static Keyboard current { get; } = new Keyboard();
    }

    public class InputControl
    {
        public InputDevice device { get; }

        public InputControl(InputDevice device)
        {
            this.device = device;
        }
    }
}
