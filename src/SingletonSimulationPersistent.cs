using UnityEngine;
using Fusion;

/**
 * A base class for persistent singleton instances that extend SimulationBehaviour.
 * Ensures only one instance exists throughout the application lifecycle.
 * The instance persists across scene changes and maintains its state.
 */
public abstract class SingletonSimulationPersistent<T> : SimulationBehaviour where T : SimulationBehaviour
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        // The first copy persists across scene loads; any copy in a reloaded scene destroys
        // itself.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this as T;
            // This must be a root GameObject for DontDestroyOnLoad to apply.
            DontDestroyOnLoad(gameObject);
            OnAwake();
        }
    }

    protected virtual void OnAwake() { }

    protected virtual void OnDestroy()
    {
        // The slot is cleared only when the kept instance is actually destroyed.
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
