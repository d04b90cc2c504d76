using UnityEngine;
/**
 * A base class for persistent singleton MonoBehaviour instances.
 * Ensures only one instance exists throughout the lifetime of the application.
 * The instance persists across scene changes.
 *
 * Type parameters:
 * T - The concrete type that inherits from SingletonPersistent.
 *
 * Properties:
 * Instance - The single instance of type T.
 *
 * Methods:
 * Awake() - Virtual method that handles singleton initialization.
 * OnAwake() - Virtual method called after singleton initialization is complete.
 * OnDestroy() - Virtual method that handles cleanup when the instance is destroyed.
 */
public abstract class SingletonPersistent<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        // A duplicate, for example one from reloading the scene that holds it, is destroyed so the
        // first copy survives.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this as T;
            // DontDestroyOnLoad moves only a root object; the component should sit on a root
            // GameObject.
            DontDestroyOnLoad(gameObject);
            OnAwake();
        }
    }

    protected virtual void OnAwake() { }

    protected virtual void OnDestroy()
    {
        // The slot is cleared only when the real instance dies, as at application quit.
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
