// Stand-in for Unity's UnityEngine.Color: the text screen shows no colours, so a colour keeps none of
// its channels.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Color
    {
        public Color(float r, float g, float b, float a = 1f)
        {
        }

        public static Color white => new Color(1f, 1f, 1f);
        public static Color red => new Color(1f, 0f, 0f);
        public static Color green => new Color(0f, 1f, 0f);
        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f);
    }
}
