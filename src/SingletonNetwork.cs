using UnityEngine;
using Fusion;

/**
 * A singleton class that inherits from NetworkBehaviour.
 * Implements the Singleton pattern for networking-enabled MonoBehaviour instances.
 * Ensures only one instance of the class exists throughout the application lifecycle.
 *
 * Type parameters:
 * T - A type that inherits from NetworkBehaviour
 *
 * Properties:
 * Instance - Gets the single instance of the SingletonNetwork
 */
public abstract class SingletonNetwork<T> : NetworkBehaviour where T : NetworkBehaviour
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        // Destroy is a local Unity call; for networked objects, despawning still goes through
        // Fusion.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this as T;
            // Setup belongs in OnAwake, which runs only for the kept instance, before Fusion's
            // Spawned.
            OnAwake();
        }
    }

    protected virtual void OnAwake() { }

    protected virtual void OnDestroy()
    {
        // The reference becomes null after the owning network object is gone, so callers must
        // null-check it.
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
