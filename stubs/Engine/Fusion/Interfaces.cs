// Stand-ins for Photon Fusion's marker and message interfaces.
namespace Fusion
{
    /// <summary>
    /// A value type that Fusion replicates; here it marks the struct only.
    /// </summary>
    public interface INetworkStruct
    {
    }

    /// <summary>
    /// A player's input for one tick.
    /// </summary>
    public interface INetworkInput : INetworkStruct
    {
    }

    public interface IPublicFacingInterface
    {
    }

    /// <summary>
    /// Told of each player's join, after the runner callbacks.
    /// </summary>
    public interface IPlayerJoined
    {
        void PlayerJoined(PlayerRef player);
    }

    public interface IPlayerLeft
    {
        void PlayerLeft(PlayerRef player);
    }

    /// <summary>
    /// Called at the start of every frame, before the tick.
    /// </summary>
    public interface IBeforeUpdate
    {
        void BeforeUpdate();
    }
}
