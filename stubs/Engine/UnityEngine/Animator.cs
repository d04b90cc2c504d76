// Stand-in for Unity's UnityEngine.Animator: keeps bool and float parameters and the triggers set.
// A trigger may play a clip whose animation events call a named method on the Animator's object at
// set times, scaled by the clip's speed parameter.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [SerializeField] private List<AnimationClip> _clips = new List<AnimationClip>();
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly List<(float time, string method)> _scheduled = new List<(float, string)>();
        private AnimationClip _starting;

        /// <summary>
        /// Every trigger set, in order, for the host part to show.
        /// </summary>
        public List<string> TriggersSet { get; } = new List<string>();

        public void AddClip(AnimationClip clip) => _clips.Add(clip);

        public void SetTrigger(string name)
        {
            TriggersSet.Add(name);
            _starting = _clips.Find(c => c.trigger == name) ?? _starting;
        }

        public void SetBool(string name, bool value) => _bools[name] = value;
        public bool GetBool(string name) => _bools.TryGetValue(name, out bool value) && value;
        public void SetFloat(string name, float value) => _floats[name] = value;
        private float GetFloat(string name) => _floats.TryGetValue(name, out float value) ? value : 0f;

        /// <summary>
        /// Starts a triggered clip with the speed its parameter holds now, then calls its events
        /// as they fall due.
        /// </summary>
        private void Update()
        {
            if (_starting != null)
            {
                float speed = string.IsNullOrEmpty(_starting.speedParameter) ? 1f : GetFloat(_starting.speedParameter);
                _scheduled.Clear();
                foreach (AnimationEvent animationEvent in _starting.events)
                    _scheduled.Add((Time.time + animationEvent.time / Mathf.Max(speed, 0.0001f), animationEvent.functionName));
                _starting = null;
            }
            foreach (var due in _scheduled.ToArray())
            {
                if (due.time > Time.time + 1e-4f)
                    continue;
                _scheduled.Remove(due);
                foreach (Component component in gameObject.Components.ToArray())
                {
                    if (component is MonoBehaviour script)
                        EngineLoop.Send(script, due.method);
                }
            }
        }
    }

    /// <summary>
    /// A clip that a trigger plays: its events in seconds at speed 1.
    /// </summary>
    [Serializable]
    public class AnimationClip
    {
        public string trigger;
        public string speedParameter;
        public List<AnimationEvent> events = new List<AnimationEvent>();
    }

    [Serializable]
    public struct AnimationEvent
    {
        public float time;
        public string functionName;
    }
}
