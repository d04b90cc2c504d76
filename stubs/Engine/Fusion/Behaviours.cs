// Stand-ins for Photon Fusion's behaviours: Behaviour, SimulationBehaviour (ticked by its runner),
// NetworkBehaviour (part of a NetworkObject, with authority and input) and NetworkObject.
namespace Fusion
{
    public abstract class Behaviour : UnityEngine.MonoBehaviour
    {
    }

    public abstract class SimulationBehaviour : Behaviour
    {
        public NetworkRunner Runner { get; internal set; }

        /// <summary>
        /// Once a tick, on every registered behaviour.
        /// </summary>
        public virtual void FixedUpdateNetwork()
        {
        }

        /// <summary>
        /// Once a frame, after Update.
        /// </summary>
        public virtual void Render()
        {
        }
    }

    public abstract class NetworkBehaviour : SimulationBehaviour
    {
        private NetworkObject _object;

        /// <summary>
        /// The NetworkObject on this object or a parent.
        /// </summary>
        public NetworkObject Object
        {
            get
            {
                if (_object is null)
                    _object = GetComponentInParent<NetworkObject>();
                return _object;
            }
        }

        public bool HasStateAuthority => Object != null && Object.HasStateAuthority;
        public bool HasInputAuthority => Object != null && Object.HasInputAuthority;

        public virtual void Spawned()
        {
        }

        public virtual void Despawned(NetworkRunner runner, bool hasState)
        {
        }

        /// <summary>
        /// The input authority's input of this tick, when this peer has it.
        /// </summary>
        public bool GetInput<T>(out T input) where T : struct, INetworkInput
        {
            input = default;
            if (Runner == null || !Runner.TryGetInput(Object.InputAuthority, out object data) || !(data is T typed))
                return false;
            input = typed;
            return true;
        }
    }

    public class NetworkObject : Behaviour
    {
        internal bool Spawned;

        internal NetworkRunner Runner { get; set; }
        public PlayerRef InputAuthority { get; internal set; }

        public bool IsValid => Spawned && Runner != null && Runner.IsRunning && !IsDestroyed;

        /// <summary>
        /// The server or host has state authority over every object.
        /// </summary>
        internal bool HasStateAuthority => IsValid && Runner.IsServer;

        public bool HasInputAuthority => IsValid && InputAuthority.IsRealPlayer && InputAuthority == Runner.LocalPlayer;
    }
}
