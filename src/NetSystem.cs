/*
 * Starts and owns the Fusion NetworkRunner for the game scene and records which joined players
 * presented a valid connection token. StartRunner adds a runner to this object, starts the session
 * with an optional UTF-8 token, and registers this object for runner callbacks only after the
 * start succeeds. On each join the token is validated against a secret from the environment, and
 * the result plus any user id is stored per PlayerRef for IsPlayerAuthenticated and TryGetUserId.
 * Quit and destroy share one guard so Shutdown is called once, and a runner shutdown raises a
 * warning alert whose confirm exits through GameManager.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using Fusion;
using Fusion.Sockets;
using System.Text;
using System.Security.Cryptography;

public class NetSystem : SingletonPersistent<NetSystem>, INetworkRunnerCallbacks, Fusion.IPublicFacingInterface
{
    // Connection settings
    [Header("Network Settings")]
    [SerializeField] private int _maxPlayers = 100;

    private bool _isShuttingDown = false;

    public NetworkRunner Runner { get; private set; }

    // Add collections to track authenticated players
    private Dictionary<PlayerRef, bool> _authenticatedPlayers = new();
    /// <summary>
    /// Both maps are filled in OnPlayerJoined: every joined player gets an authentication entry,
    /// false when validation fails, while a user id is stored only when one came back non-null.
    /// </summary>
    private Dictionary<PlayerRef, string> _playerUserIds = new();

    private Dictionary<string, PlayerRef> _activeUserSessions = new();  // Track active player sessions

    public async Task StartRunner(GameMode mode, string sessionName, string token = null)
    {
        // Add the NetworkRunner to this GameObject
        Runner = gameObject.AddComponent<NetworkRunner>();
        // ProvideInput is set before StartGame so this peer supplies input to the simulation.
        Runner.ProvideInput = true;

        if (Runner == null)
        {
            Debug.LogError("NetworkRunner is not initialized.");
            return;
        }

        // Get or create the NetworkSceneManagerDefault component
        var sceneManager = gameObject.GetComponent<NetworkSceneManagerDefault>();
        // An existing scene manager on the object is reused, and the session loads the scene whose
        // build index is SceneName.Game.
        if (sceneManager == null)
        {
            sceneManager = gameObject.AddComponent<NetworkSceneManagerDefault>();
        }

        var startArgs = new StartGameArgs()
        {
            GameMode = mode,
            SessionName = sessionName,
            SceneManager = sceneManager,
            Scene = SceneRef.FromIndex((int)SceneName.Game),
            PlayerCount = _maxPlayers
        };

        if (!string.IsNullOrEmpty(token))
        {
            // The token travels as UTF-8 bytes and is decoded the same way in TryAuthenticateToken
            // on the peer that handles joins.
            startArgs.ConnectionToken = Encoding.UTF8.GetBytes(token);
        }

        // AddCallbacks runs only after this succeeds, so a failed start leaves no callbacks on the
        // runner being shut down.
        var result = await Runner.StartGame(startArgs);

        if (!result.Ok)
        {
            /// If the game fails to start, shutdown the runner and throw an exception.
            await Runner.Shutdown();
            // The runner is shut down before the exception, whose message is the shutdown reason,
            // reaches the caller.
            throw new Exception(result.ShutdownReason.ToString());
        }

        // Add callbacks after successful start
        Runner.AddCallbacks(this);
    }

    // Add handlers for application lifecycle events
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus && Runner != null)
        {
            // Maintain connection while paused
            Debug.Log("Application paused - maintaining connection");
        }
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus && Runner != null)
        {
            // Maintain connection even when focus is lost
            Debug.Log("Application lost focus - maintaining connection");
        }
    }

    private void OnApplicationQuit()
    {
        // _isShuttingDown lets quit and destroy share one shutdown: whichever runs first calls
        // Shutdown and the other skips it.
        if (Runner != null && !_isShuttingDown)
        {
            _isShuttingDown = true;
            Debug.Log("Application quitting - shutting down network runner");
            Runner.Shutdown();
        }
    }

    protected override void OnDestroy()
    {
        if (Runner != null && !_isShuttingDown)
        {
            _isShuttingDown = true;
            Debug.Log("NetSystem destroyed - shutting down network runner");
            Runner.Shutdown();
        }
        base.OnDestroy();
    }

    public bool IsPlayerAuthenticated(PlayerRef player)
    {
        // A player with no entry, such as one that has left, counts as not authenticated.
        return _authenticatedPlayers.TryGetValue(player, out bool authenticated) && authenticated;
    }

    public bool TryGetUserId(PlayerRef player, out string userId)
    {
        return _playerUserIds.TryGetValue(player, out userId);
    }

    private bool TryAuthenticateToken(byte[] token, out string userId)
    {
        userId = null;
        
        // A player who joined without a token is recorded as unauthenticated without reading the
        // secret.
        if (token == null || token.Length == 0)
        {
            return false;
        }
        
        var secret = Environment.GetEnvironmentVariable("ARENA_TOKEN_SECRET");
        if (string.IsNullOrEmpty(secret))
        {
            Debug.LogError("ARENA_TOKEN_SECRET environment variable is not set!");
            return false;
        }
        
        // The bytes are decoded back to a string and checked by MiniTokenValidator, which also
        // supplies the user id.
        return MiniTokenValidator.Validate(Encoding.UTF8.GetString(token), secret, out userId);
    }

    #region INetworkRunnerCallbacks
    void INetworkRunnerCallbacks.OnObjectExitAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player)
    {
    }
    void INetworkRunnerCallbacks.OnObjectEnterAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player)
    {
    }

    void INetworkRunnerCallbacks.OnPlayerJoined(NetworkRunner runner, PlayerRef player)
    {
        // The token read here is the one the joining peer passed in StartGameArgs.ConnectionToken.
        _authenticatedPlayers[player] = TryAuthenticateToken(runner.GetPlayerConnectionToken(player), out string userId);
        if (userId != null) _playerUserIds[player] = userId;
    }

    void INetworkRunnerCallbacks.OnPlayerLeft(NetworkRunner runner, PlayerRef player)
    {
        // Falls back to "<unknown>" for a player who never got a user id.
        var userId = _playerUserIds.GetValueOrDefault(player, "<unknown>");
        Debug.Log($"Player {player.PlayerId} ({userId}) left the game.");

        // Clean up authentication state
        _authenticatedPlayers.Remove(player);
    }
    void INetworkRunnerCallbacks.OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason)
    {
        // The alert is shown only when both singletons exist; confirming it calls
        // GameManager.Instance.Exit.
        if (AlertManager.Instance != null && GameManager.Instance != null)
        {
            AlertManager.Instance.CreateAlert(AlertType.Warning, "Connection lost.", () => {
                GameManager.Instance.Exit();
            });
        }
    }
    void INetworkRunnerCallbacks.OnDisconnectedFromServer(NetworkRunner runner, NetDisconnectReason reason)
    {
    }
    void INetworkRunnerCallbacks.OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token)
    {
        // Every request is accepted here; the token is checked later, in OnPlayerJoined, and its
        // result is recorded there.
        request.Accept();
    }
    void INetworkRunnerCallbacks.OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason) { }
    void INetworkRunnerCallbacks.OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message) { }
    void INetworkRunnerCallbacks.OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ReliableKey key, ArraySegment<byte> data) { }
    void INetworkRunnerCallbacks.OnReliableDataProgress(NetworkRunner runner, PlayerRef player, ReliableKey key, float progress) { }
    void INetworkRunnerCallbacks.OnInput(NetworkRunner runner, NetworkInput input) { }
    void INetworkRunnerCallbacks.OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input) { }
    void INetworkRunnerCallbacks.OnConnectedToServer(NetworkRunner runner) { }
    void INetworkRunnerCallbacks.OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList) { }
    void INetworkRunnerCallbacks.OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data) { }
    void INetworkRunnerCallbacks.OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken) { }
    void INetworkRunnerCallbacks.OnSceneLoadDone(NetworkRunner runner) { }
    void INetworkRunnerCallbacks.OnSceneLoadStart(NetworkRunner runner) { }
    #endregion
}
