// Stand-in for Unity's UnityEngine.Events.UnityEvent: a list of listeners called in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private List<Action> _listeners = new List<Action>();

        public void AddListener(Action call) => _listeners.Add(call);
        /// <summary>
        /// Unity's UnityEvent can also drop one listener with RemoveListener; here listeners can
        /// only be cleared all at once.
        /// </summary>
        public void RemoveAllListeners() => _listeners.Clear();

        /// <summary>
        /// A listener that throws is logged and the next one still runs.
        /// </summary>
        public void Invoke()
        {
            foreach (Action listener in _listeners.ToArray())
            {
                try
                {
                    listener();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        internal override UnityEventBase Copy() => new UnityEvent { _listeners = new List<Action>(_listeners) };
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private List<Action<T0>> _listeners = new List<Action<T0>>();

        /// <summary>
        /// Unlike Unity's, this UnityEvent&lt;T0&gt; has no way to remove listeners.
        /// </summary>
        public void AddListener(Action<T0> call) => _listeners.Add(call);

        public void Invoke(T0 arg)
        {
            foreach (Action<T0> listener in _listeners.ToArray())
            {
                try
                {
                    listener(arg);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        internal override UnityEventBase Copy() => new UnityEvent<T0> { _listeners = new List<Action<T0>>(_listeners) };
    }
}
