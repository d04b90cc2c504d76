// Stand-in for Unity's UnityEngine.Animator: keeps bool and float parameters and the triggers set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        /// <summary>
        /// Every trigger set, in order, for the host part to show.
        /// </summary>
        public List<string> TriggersSet { get; } = new List<string>();

        public void SetTrigger(string name)
        {
            TriggersSet.Add(name);
        }

        public void SetBool(string name, bool value) => _bools[name] = value;
        public bool GetBool(string name) => _bools.TryGetValue(name, out bool value) && value;
        public void SetFloat(string name, float value) => _floats[name] = value;
        public float GetFloat(string name) => _floats.TryGetValue(name, out float value) ? value : 0f;
    }
}
