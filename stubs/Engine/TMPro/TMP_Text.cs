// Stand-ins for TextMeshPro's text components (TMPro): they keep their text, colour and font size.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Text : Behaviour
    {
        [SerializeField] private string _text = string.Empty;
        public Color color = Color.white;
        public float fontSize = 36f;

        public string text
        {
            get => _text;
            set => _text = value ?? string.Empty;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    /// <summary>
    /// A one-line input field; the host part types into the one that is active.
    /// </summary>
    public class TMP_InputField : Behaviour
    {
        [SerializeField] private string _text = string.Empty;

        public string text
        {
            get => _text;
            set => _text = value ?? string.Empty;
        }

        /// <summary>
        /// Focus has nothing to do here: typing goes to the active field.
        /// </summary>
        public void Select()
        {
        }

        public void ActivateInputField()
        {
        }
    }
}
