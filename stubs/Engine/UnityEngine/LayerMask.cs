// Stand-in for Unity's UnityEngine.LayerMask: a bit mask of layers, bit N for layer N.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        public int value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }
}
