using UnityEngine;
using Fusion;

/**
 * A singleton class for SimulationBehaviour that ensures only one instance exists in the scene.
 * Implements the Singleton pattern to provide global access to the instance.
 * Cleans up the instance reference when it is destroyed.
 */
public abstract class SingletonSimulation<T> : SimulationBehaviour where T : SimulationBehaviour
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        // A duplicate in the scene destroys its own GameObject, and the first instance found stays
        // in use.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this as T;
            // Subclass setup should be in OnAwake, which a duplicate never reaches.
            OnAwake();
        }
    }

    protected virtual void OnAwake() { }

    protected virtual void OnDestroy()
    {
        // Only the registered instance frees the slot, so a later copy can register.
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
