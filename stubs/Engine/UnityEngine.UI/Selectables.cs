// Stand-ins for Unity's UI controls (UnityEngine.UI): Button, Toggle, Slider and Image keep their
// values; the host part's clicks reach them through Click.
namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        [SerializeField] private Events.UnityEvent _onClick = new Events.UnityEvent();

        public Events.UnityEvent onClick => _onClick;
    }

    public class Toggle : Behaviour
    {
        [SerializeField] private bool _isOn;
        [SerializeField] private Events.UnityEvent<bool> _onValueChanged = new Events.UnityEvent<bool>();

        public Events.UnityEvent<bool> onValueChanged => _onValueChanged;

        /// <summary>
        /// A change tells onValueChanged.
        /// </summary>
        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value)
                    return;
                _isOn = value;
                _onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Behaviour
    {
        [SerializeField] private float _value;
        public float maxValue = 1f;

        /// <summary>
        /// Clamped into 0..maxValue.
        /// </summary>
        public float value
        {
            get => _value;
            set => _value = Mathf.Clamp(value, 0f, maxValue);
        }
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}
