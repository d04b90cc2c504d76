// Stand-in for Photon Fusion's INetworkRunnerCallbacks and the values it passes.
using System;
using System.Collections.Generic;
using Fusion.Sockets;

namespace Fusion
{
    public interface INetworkRunnerCallbacks
    {
        void OnObjectExitAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player);
        void OnObjectEnterAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player);
        void OnPlayerJoined(NetworkRunner runner, PlayerRef player);
        void OnPlayerLeft(NetworkRunner runner, PlayerRef player);
        void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason);
        void OnDisconnectedFromServer(NetworkRunner runner, NetDisconnectReason reason);
        void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token);
        void OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason);
        void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message);
        void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ReliableKey key, ArraySegment<byte> data);
        void OnReliableDataProgress(NetworkRunner runner, PlayerRef player, ReliableKey key, float progress);
        void OnInput(NetworkRunner runner, NetworkInput input);
        void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input);
        void OnConnectedToServer(NetworkRunner runner);
        void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList);
        void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data);
        void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken);
        void OnSceneLoadDone(NetworkRunner runner);
        void OnSceneLoadStart(NetworkRunner runner);
    }

    /// <summary>
    /// The local player's input for a tick, which OnInput fills.
    /// </summary>
    public class NetworkInput
    {
        internal object Data;

        public void Set<T>(T input) where T : struct, INetworkInput
        {
            Data = input;
        }
    }

    public static class NetworkRunnerCallbackArgs
    {
        /// <summary>
        /// A client asking to join; the session lets every request in.
        /// </summary>
        public class ConnectRequest
        {
            public void Accept()
            {
            }
        }
    }

    public struct SimulationMessagePtr
    {
    }

    public struct ReliableKey
    {
    }

    /// <summary>
    /// SessionInfo carries no data in this stub, while Fusion's describes a session, such as its
    /// name and player count.
    /// </summary>
    public class SessionInfo
    {
    }

    public class HostMigrationToken
    {
    }
}

namespace Fusion.Sockets
{
    public struct NetAddress
    {
    }

    /// <summary>
    /// This stub defines no reasons, unlike Fusion's enum, which names why a connection failed.
    /// </summary>
    public enum NetConnectFailedReason
    {
    }

    public enum NetDisconnectReason
    {
    }
}
