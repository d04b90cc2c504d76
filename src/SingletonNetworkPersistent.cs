using UnityEngine;
using Fusion;

/**
 * A singleton class that inherits from NetworkBehaviour, designed for Fusion networking and ensuring
 * the instance persists across scene changes. Implements the Singleton pattern with DontDestroyOnLoad.
 *
 * Type parameters:
 * T - A type that inherits from NetworkBehaviour
 *
 * Properties:
 * Instance - Gets the single instance of type T
 *
 * Methods:
 * Awake() - Virtual method that ensures only one instance exists and marks it to persist across scene loads
 * OnAwake() - Virtual method that can be overridden for additional initialization
 * OnDestroy() - Virtual method that clears the instance reference when destroyed
 */
public abstract class SingletonNetworkPersistent<T> : NetworkBehaviour where T : NetworkBehaviour
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        // Persistence across loads means a scene copy loaded later hits this branch and destroys
        // its GameObject.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this as T;
            // The object is kept across scene loads, so it must be a root object; Fusion still
            // controls its network lifetime.
            DontDestroyOnLoad(gameObject);
            OnAwake();
        }
    }

    /// <summary>
    /// Extra setup belongs here, not in Awake, since it runs only for the instance that survives.
    /// </summary>
    protected virtual void OnAwake() { }

    protected virtual void OnDestroy()
    {
        // Only the registered instance clears the slot, so a destroyed duplicate never removes it.
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
