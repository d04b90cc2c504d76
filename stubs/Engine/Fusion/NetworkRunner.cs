// Stand-in for Photon Fusion's NetworkRunner, one peer a process. Server and Host open their session
// for the other processes on this machine (SessionLink); Client joins an open one or fails, and
// AutoHostOrClient joins when it is open, else hosts. After the start it loads the scene, registers
// the scene's network objects and simulation behaviours, raises the joins, and each frame runs
// BeforeUpdate, one 60 Hz tick (OnInput, FixedUpdateNetwork, the physics step) and, after Update,
// Render. No game state crosses between processes: a client's world is what its scene loaded.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Fusion
{
    public class NetworkRunner : Behaviour
    {
        private readonly List<INetworkRunnerCallbacks> _callbacks = new List<INetworkRunnerCallbacks>();
        private readonly List<PlayerRef> _players = new List<PlayerRef>();
        private readonly List<PlayerRef> _pendingJoins = new List<PlayerRef>();
        private readonly Dictionary<PlayerRef, byte[]> _tokens = new Dictionary<PlayerRef, byte[]>();
        private readonly Dictionary<PlayerRef, object> _inputs = new Dictionary<PlayerRef, object>();
        private readonly Dictionary<TcpClient, PlayerRef> _remotePlayers = new Dictionary<TcpClient, PlayerRef>();
        private readonly ConcurrentQueue<Action> _fromNetwork = new ConcurrentQueue<Action>();
        private TcpListener _listener;
        private TcpClient _server;
        private double _rtt;
        private StartGameArgs _args;
        private int _nextPlayerId = 1;
        private int _sceneFramesLeft = -1;
        private bool _sceneReady;

        public delegate void OnBeforeSpawned(NetworkRunner runner, NetworkObject obj);

        public bool ProvideInput { get; set; }
        public bool IsRunning { get; private set; }
        /// <summary>
        /// IsServer is internal in this stub, while Fusion's runner exposes it publicly; here it is
        /// true only after a Server or Host start.
        /// </summary>
        internal bool IsServer { get; private set; }
        public GameMode GameMode { get; private set; }
        public string SessionName => _args?.SessionName;
        public PlayerRef LocalPlayer { get; private set; }
        public IEnumerable<PlayerRef> ActivePlayers => _players.ToArray();
        public Tick Tick { get; private set; }
        public float DeltaTime => Time.FrameLength;

        /// <summary>
        /// Client fails with GameNotFound when no session of the name is open, or with
        /// ConnectionRefused when the session closes before it answers. The scene loads and the
        /// players join on later frames.
        /// </summary>
        public async Task<StartGameResult> StartGame(StartGameArgs args)
        {
            _args = args;
            string sessionName = args.SessionName ?? string.Empty;
            if (args.GameMode == GameMode.Client || args.GameMode == GameMode.AutoHostOrClient)
            {
                var clock = Stopwatch.StartNew();
                _server = await SessionLink.Connect(sessionName);
                if (_server != null)
                {
                    SessionLink.Send(_server, "JOIN " + Convert.ToBase64String(args.ConnectionToken ?? Array.Empty<byte>()));
                    string answer = await SessionLink.Receive(_server);
                    _rtt = clock.Elapsed.TotalSeconds;
                    if (answer == null)
                    {
                        _server.Dispose();
                        return new StartGameResult { Ok = false, ShutdownReason = ShutdownReason.ConnectionRefused };
                    }
                    GameMode = GameMode.Client;
                    LocalPlayer = new PlayerRef(int.Parse(answer.Substring(3)));
                    _tokens[LocalPlayer] = args.ConnectionToken;
                    SessionLink.WatchClosed(_server, () => _fromNetwork.Enqueue(OnServerClosed));
                    return Started();
                }
                if (args.GameMode == GameMode.Client)
                    return new StartGameResult { Ok = false, ShutdownReason = ShutdownReason.GameNotFound };
            }

            GameMode = args.GameMode == GameMode.AutoHostOrClient ? GameMode.Host : args.GameMode;
            IsServer = true;
            _listener = SessionLink.Open(sessionName);
            SessionLink.AcceptAll(_listener, client => Task.Run(async () =>
            {
                string request = await SessionLink.Receive(client);
                if (request != null && request.StartsWith("JOIN "))
                    _fromNetwork.Enqueue(() => OnConnectRequest(client, Convert.FromBase64String(request.Substring(5))));
                else
                    client.Dispose();
            }));
            if (GameMode != GameMode.Server)
            {
                LocalPlayer = new PlayerRef(_nextPlayerId++);
                _tokens[LocalPlayer] = args.ConnectionToken;
                _pendingJoins.Add(LocalPlayer);
            }
            return Started();
        }

        private StartGameResult Started()
        {
            IsRunning = true;
            _sceneReady = !_args.Scene.HasValue;
            EngineLoop.EarlyUpdate += OnEarlyUpdate;
            EngineLoop.AfterUpdate += OnAfterUpdate;
            Debug.Log($"[Fusion] {GameMode} started session '{SessionName}'" + (LocalPlayer.IsRealPlayer ? $" as player {LocalPlayer.PlayerId}" : string.Empty));
            return new StartGameResult { Ok = true, ShutdownReason = ShutdownReason.Ok };
        }

        /// <summary>
        /// Closes the session, or leaves it, and raises OnShutdown; a runner that never started
        /// just completes.
        /// </summary>
        public Task Shutdown() => Shutdown(ShutdownReason.Ok);

        private Task Shutdown(ShutdownReason reason)
        {
            if (!IsRunning)
                return Task.CompletedTask;
            IsRunning = false;
            EngineLoop.EarlyUpdate -= OnEarlyUpdate;
            EngineLoop.AfterUpdate -= OnAfterUpdate;
            if (_listener != null)
                SessionLink.Close(SessionName ?? string.Empty, _listener);
            foreach (TcpClient client in _remotePlayers.Keys)
                client.Dispose();
            _server?.Dispose();
            Debug.Log($"[Fusion] Session '{SessionName}' shut down ({reason})");
            Raise(c => c.OnShutdown(this, reason));
            _players.Clear();
            return Task.CompletedTask;
        }

        private void OnServerClosed()
        {
            Shutdown(ShutdownReason.GameClosed);
        }

        /// <summary>
        /// A client asked to join: it gets the next PlayerRef and joins.
        /// </summary>
        private void OnConnectRequest(TcpClient client, byte[] token)
        {
            var request = new NetworkRunnerCallbackArgs.ConnectRequest();
            Raise(c => c.OnConnectRequest(this, request, token));
            var player = new PlayerRef(_nextPlayerId++);
            _tokens[player] = token;
            _remotePlayers[client] = player;
            SessionLink.Send(client, "OK " + player.PlayerId);
            SessionLink.WatchClosed(client, () => _fromNetwork.Enqueue(() => OnClientClosed(client)));
            if (_sceneReady)
                Join(player);
            else
                _pendingJoins.Add(player);
        }

        /// <summary>
        /// Callbacks first, then each IPlayerLeft behaviour.
        /// </summary>
        private void OnClientClosed(TcpClient client)
        {
            if (!_remotePlayers.Remove(client, out PlayerRef player))
                return;
            client.Dispose();
            _players.Remove(player);
            _pendingJoins.Remove(player);
            Debug.Log($"[Fusion] Player {player.PlayerId} left '{SessionName}'");
            Raise(c => c.OnPlayerLeft(this, player));
            foreach (SimulationBehaviour behaviour in Behaviours())
            {
                if (behaviour is IPlayerLeft left)
                    EngineLoop.Guard(() => left.PlayerLeft(player));
            }
        }

        private void OnDestroy()
        {
            Shutdown();
        }

        public void AddCallbacks(params INetworkRunnerCallbacks[] callbacks)
        {
            foreach (INetworkRunnerCallbacks callback in callbacks)
            {
                if (!_callbacks.Contains(callback))
                    _callbacks.Add(callback);
            }
        }

        public NetworkObject Spawn(NetworkPrefabRef prefabRef, Vector3? position = null, Quaternion? rotation = null, PlayerRef? inputAuthority = null, OnBeforeSpawned onBeforeSpawned = null)
        {
            return Spawn(prefabRef.Prefab, position, rotation, inputAuthority, onBeforeSpawned);
        }

        /// <summary>
        /// Instantiates the prefab (its Awake runs), gives it its input authority, calls
        /// onBeforeSpawned, then Spawned on its network behaviours. Only the state authority spawns.
        /// </summary>
        public NetworkObject Spawn(GameObject prefab, Vector3? position = null, Quaternion? rotation = null, PlayerRef? inputAuthority = null, OnBeforeSpawned onBeforeSpawned = null)
        {
            if (!IsRunning || !IsServer)
            {
                Debug.LogError("[Fusion] Only the state authority can spawn.");
                return null;
            }
            GameObject go = Instantiate(prefab, position ?? Vector3.zero, rotation ?? Quaternion.identity);
            var networkObject = go.GetComponent<NetworkObject>();
            Attach(networkObject, inputAuthority ?? PlayerRef.None);
            onBeforeSpawned?.Invoke(this, networkObject);
            CallSpawned(networkObject);
            return networkObject;
        }

        public void Despawn(NetworkObject networkObject)
        {
            // This Despawn checks neither IsRunning nor state authority, so any peer can remove an
            // object it holds, while Fusion lets only the state authority despawn.
            if (networkObject == null || !networkObject.Spawned)
                return;
            foreach (NetworkBehaviour behaviour in InHierarchy<NetworkBehaviour>(networkObject.gameObject))
                EngineLoop.Guard(() => behaviour.Despawned(this, false));
            networkObject.Spawned = false;
            foreach (SimulationBehaviour behaviour in InHierarchy<SimulationBehaviour>(networkObject.gameObject))
                behaviour.Runner = null;
            Destroy(networkObject.gameObject);
        }

        /// <summary>
        /// Every object is simulated on this peer already.
        /// </summary>
        public void SetIsSimulated(NetworkObject networkObject, bool isSimulated)
        {
        }

        /// <summary>
        /// Round trip time in seconds: a client's own, measured when it joined; zero otherwise.
        /// </summary>
        public double GetPlayerRtt(PlayerRef player) => _server != null && player == LocalPlayer ? _rtt : 0;

        public byte[] GetPlayerConnectionToken(PlayerRef player) => _tokens.TryGetValue(player, out byte[] token) ? token : null;

        internal bool TryGetInput(PlayerRef player, out object data) => _inputs.TryGetValue(player, out data);

        private void OnEarlyUpdate()
        {
            while (_fromNetwork.TryDequeue(out Action action))
                EngineLoop.Guard(action);
            if (!IsRunning)
                return;
            if (!_sceneReady)
            {
                // The scene loads before the next frame; its objects have had their Start one
                // frame later, when the load is done.
                if (_sceneFramesLeft < 0)
                {
                    _sceneFramesLeft = 3;
                    Raise(c => c.OnSceneLoadStart(this));
                    _args.SceneManager.LoadScene(_args.Scene.Value);
                }
                // The first frame sets the count to 3 and decrements it to 2, the next frame to 1
                // and the third to 0, so registration and OnSceneLoadDone come on the third frame
                // after the load starts; the count is fixed, while Fusion waits for its scene
                // manager to report the load as done.
                if (--_sceneFramesLeft > 0)
                    return;
                RegisterScene();
                _sceneReady = true;
                Raise(c => c.OnSceneLoadDone(this));
            }
            foreach (PlayerRef player in _pendingJoins.ToArray())
                Join(player);
            _pendingJoins.Clear();

            foreach (SimulationBehaviour behaviour in Behaviours())
            {
                if (behaviour is IBeforeUpdate beforeUpdate)
                    EngineLoop.Guard(beforeUpdate.BeforeUpdate);
            }
            // Exactly one tick runs per frame, however long the frame took, while Fusion runs as
            // many fixed ticks as the elapsed time calls for, which can be none or several in one
            // frame.
            Tick = new Tick { Raw = Tick.Raw + 1 };
            // Only the local player's input is stored, so a client's input never reaches the host,
            // and on the host GetInput for an object whose input authority is a remote player
            // returns false; Fusion sends each client's input to the server.
            if (ProvideInput && LocalPlayer.IsRealPlayer)
            {
                var input = new NetworkInput();
                Raise(c => c.OnInput(this, input));
                _inputs[LocalPlayer] = input.Data;
            }
            foreach (SimulationBehaviour behaviour in Behaviours())
                EngineLoop.Guard(behaviour.FixedUpdateNetwork);
            Physics2D.Simulate(DeltaTime);
        }

        private void OnAfterUpdate()
        {
            if (!_sceneReady)
                return;
            foreach (SimulationBehaviour behaviour in Behaviours())
                EngineLoop.Guard(behaviour.Render);
        }

        private void RegisterScene()
        {
            var found = new List<NetworkObject>();
            foreach (NetworkObject networkObject in FindObjectsByType<NetworkObject>(FindObjectsSortMode.None))
            {
                if (networkObject.Runner == null && networkObject != null)
                {
                    Attach(networkObject, PlayerRef.None);
                    found.Add(networkObject);
                }
            }
            foreach (SimulationBehaviour behaviour in FindObjectsByType<SimulationBehaviour>(FindObjectsSortMode.None))
            {
                if (behaviour.Runner == null)
                    behaviour.Runner = this;
            }
            foreach (NetworkObject networkObject in found)
                CallSpawned(networkObject);
        }

        /// <summary>
        /// Callbacks first, then each IPlayerJoined behaviour.
        /// </summary>
        private void Join(PlayerRef player)
        {
            _players.Add(player);
            Debug.Log($"[Fusion] Player {player.PlayerId} joined '{SessionName}'");
            Raise(c => c.OnPlayerJoined(this, player));
            foreach (SimulationBehaviour behaviour in Behaviours())
            {
                if (behaviour is IPlayerJoined joined)
                    EngineLoop.Guard(() => joined.PlayerJoined(player));
            }
        }

        private void Attach(NetworkObject networkObject, PlayerRef inputAuthority)
        {
            networkObject.Runner = this;
            networkObject.InputAuthority = inputAuthority;
            networkObject.Spawned = true;
            foreach (SimulationBehaviour behaviour in InHierarchy<SimulationBehaviour>(networkObject.gameObject))
                behaviour.Runner = this;
        }

        private void CallSpawned(NetworkObject networkObject)
        {
            foreach (NetworkBehaviour behaviour in InHierarchy<NetworkBehaviour>(networkObject.gameObject))
                EngineLoop.Guard(behaviour.Spawned);
        }

        private List<SimulationBehaviour> Behaviours()
        {
            var list = new List<SimulationBehaviour>();
            foreach (SimulationBehaviour behaviour in FindObjectsByType<SimulationBehaviour>(FindObjectsSortMode.None))
            {
                if (behaviour.Runner == this && behaviour.enabled)
                    list.Add(behaviour);
            }
            return list;
        }

        /// <summary>
        /// The callbacks added, then the registered behaviours that implement them.
        /// </summary>
        private void Raise(Action<INetworkRunnerCallbacks> call)
        {
            var targets = new List<INetworkRunnerCallbacks>(_callbacks);
            foreach (SimulationBehaviour behaviour in Behaviours())
            {
                if (behaviour is INetworkRunnerCallbacks callbacks && !targets.Contains(callbacks))
                    targets.Add(callbacks);
            }
            foreach (INetworkRunnerCallbacks target in targets)
                EngineLoop.Guard(() => call(target));
        }

        private static List<T> InHierarchy<T>(GameObject root)
        {
            var list = new List<T>();
            foreach (Component component in root.Components)
            {
                if (component is T match)
                    list.Add(match);
            }
            foreach (Transform child in root.transform)
                list.AddRange(InHierarchy<T>(child.gameObject));
            return list;
        }
    }
}
