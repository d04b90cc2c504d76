// Stand-in for Unity's UnityEngine.MonoBehaviour: a script component with coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine to its first yield now, then on later frames; it stops when the object
        /// is deactivated or destroyed.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);

        /// <summary>
        /// Calls the named method on this script after delay seconds.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            EngineLoop.Invoke(this, methodName, time);
        }
    }
}
