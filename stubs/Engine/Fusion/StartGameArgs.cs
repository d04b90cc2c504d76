// Stand-ins for Photon Fusion's start arguments and result, game modes and shutdown reasons.
namespace Fusion
{
    public class StartGameArgs
    {
        public GameMode GameMode;
        public string SessionName;
        public SceneRef? Scene;
        public INetworkSceneManager SceneManager;
        public int? PlayerCount;
        public byte[] ConnectionToken;
    }

    public class StartGameResult
    {
        public bool Ok { get; internal set; }
        public ShutdownReason ShutdownReason { get; internal set; }
    }

    /// <summary>
    /// Fusion's GameMode also has Single and Shared, which this stub lacks.
    /// </summary>
    public enum GameMode
    {
        Server,
        Host,
        Client,
        AutoHostOrClient
    }

    public enum ShutdownReason
    {
        Ok,
        GameNotFound,
        ConnectionRefused,
        GameClosed
    }
}
