using UnityEngine;
/**
 * Unity singleton class that implements the Singleton pattern for MonoBehaviour instances.
 * Ensures only one instance of the class exists throughout the application lifecycle.
 */
public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        // A second copy destroys its whole GameObject, along with any other components on it, not
        // just this script.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this as T;
            // OnAwake runs only on the surviving instance; subclasses should put their setup there
            // instead of in Awake.
            OnAwake();
        }
    }

    protected virtual void OnAwake() { }

    protected virtual void OnDestroy()
    {
        // Only the registered instance clears the slot, so destroying a duplicate leaves it
        // intact.
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
