/*
 * Starts networking when the scene loads. It hides the connect buttons, removes itself if a
 * NetSystem already exists, shuts down a leftover runner, and loads app config to override the
 * Fusion app id. It then either connects automatically or probes the dedicated server. The probe
 * briefly starts a throwaway client runner on the server session name, and its result decides
 * whether the login and guest buttons or the self-hosted fallback button is shown. Every
 * connection path goes through TryStartRunner, which instantiates the system prefab and asks
 * NetSystem.Instance to start the runner, while _isConnecting keeps button clicks from starting
 * overlapping attempts.
 */
using System.Threading.Tasks;
using Fusion;
using Fusion.Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Bootstrap : MonoBehaviour
{
    private AuthService _authService = new AuthService();
    [Header("References")]
    [SerializeField] private PhotonAppSettings _appSettings;
    [SerializeField] private TextMeshProUGUI _statusText;
    [SerializeField] private GameObject _systemPrefab;
    [SerializeField] private GameObject _loginButton;
    [SerializeField] private GameObject _loginButtonStatus;
    [SerializeField] private GameObject _guestButton;
    [SerializeField] private GameObject _fallbackButton;
    [SerializeField] private GameObject _exitButton;

    [Header("Settings")]
    [SerializeField] private bool _autoStart = false;

    private string _sessionVersion;
    private bool _isServer = false;
    private bool _isConnecting = false;

    public bool IsServerAvailable { get; private set; }

    private const string TEMP_RUNNER_NAME = "TempNetworkRunner";
    private const string SESSION_PREFIX_SERVER = "server";
    private const string SESSION_PREFIX_ROOM = "room";

    /// <summary>
    /// Unity does not await this method. The buttons stay hidden until CheckServerAvailability
    /// decides which to show, and with auto start that probe never runs, so no buttons appear.
    /// </summary>
    private async void Awake()
    {
        if (_loginButton != null) _loginButton.SetActive(false);
        if (_loginButtonStatus != null) _loginButtonStatus.SetActive(false);
        if (_guestButton != null) _guestButton.SetActive(false);
        if (_fallbackButton != null) _fallbackButton.SetActive(false);



        InitializeServerSettings();

        // A NetSystem already in the scene makes this bootstrap a duplicate, so it destroys itself
        // before touching any state.
        if (IsNetSystemAlreadyActive())
        {
            Destroy(gameObject);
            return;
        }

        // The version becomes part of every session name, so builds with different versions land
        // in different sessions. For example, version 1.2 gives "server-1.2" and "room-1.2".
        _sessionVersion = Application.version;

        SetStatus("Initializing system...");
        await CleanupExistingSystem();
        await AppConfigLoader.Load();
        // Keeps the serialized app id when the loaded config is null or its appIdFusion is null.
        _appSettings.AppSettings.AppIdFusion = AppConfigLoader.Loaded?.appIdFusion ?? _appSettings.AppSettings.AppIdFusion;

        if (_autoStart)
            await AutoConnect();
        else if (!_isServer)
            await CheckServerAvailability();
    }

    private void InitializeServerSettings()
    {

        // Batch mode is treated as a dedicated server. A server always auto-starts, because the |=
        // can only turn _autoStart on, never off.
        _isServer = Application.isBatchMode;
        _autoStart |= _isServer;
    }

    private bool IsNetSystemAlreadyActive()
    {
        return FindObjectsByType<NetSystem>(FindObjectsSortMode.None).Length > 0;
    }

    public async Task<bool> CheckServerAvailability()
    {
        // A server build never probes; it reports the server unavailable without touching the
        // buttons.
        if (_isServer)
        {
            IsServerAvailable = false;
            return false;
        }

        SetStatus("Checking server availability...");
        GameObject tempRunnerObject = null;

        try
        {
            tempRunnerObject = new GameObject(TEMP_RUNNER_NAME);
            var tempRunner = tempRunnerObject.AddComponent<NetworkRunner>();

            // The probe joins the same session name a real client would, with no scene or scene
            // manager, so only whether the join succeeds matters; the runner is shut down right
            // after.
            var startResult = await tempRunner.StartGame(new StartGameArgs
            {
                GameMode = GameMode.Client,
                SessionName = GetSessionName(GameMode.Client),
                Scene = null,
                SceneManager = null
            });

            IsServerAvailable = startResult.Ok;
            await tempRunner.Shutdown();

            Debug.Log($"Server availability check: {IsServerAvailable}");
            SetStatus(IsServerAvailable ? "Server available!" : "Server unavailable.\nJoin self-hosted room.");
            ActivateButtons(IsServerAvailable);
            return IsServerAvailable;
        }
        catch (System.Exception ex)
        {
            IsServerAvailable = false;
            Debug.LogWarning($"Server availability check failed: {ex.Message}");
            SetStatus("Server unavailable.\nJoin self-hosted room.");
            ActivateButtons(IsServerAvailable);
            return false;
        }
        finally
        {
            // Runs after success, failure and exceptions alike, so the temporary runner object
            // never outlives the check.
            if (tempRunnerObject != null)
                Destroy(tempRunnerObject);
        }
    }

    private void ActivateButtons(bool serverAvailable)
    {
        // Without all three button references nothing is wired or shown, and the UI stays as Awake
        // left it.
        if (_loginButton == null || _guestButton == null || _fallbackButton == null)
            return;

        Button _loginBtn = _loginButton.GetComponent<Button>();
        Button _guestBtn = _guestButton.GetComponent<Button>();
        Button _hostBtn = _fallbackButton.GetComponent<Button>();

        // Listeners are cleared first because this runs again after every failed attempt. Without
        // the clear, each retry would add another handler, and one click would start several
        // connections.
        _loginBtn.onClick.RemoveAllListeners();
        _guestBtn.onClick.RemoveAllListeners();
        _hostBtn.onClick.RemoveAllListeners();

        // The click handler returns at the first await, so the button hiding below runs before
        // login or connection finishes; a failed one shows the buttons again.
        _loginBtn.onClick.AddListener(async () => await ConnectToOfficialServer(true));
        _loginBtn.onClick.AddListener(() => _loginButton.SetActive(false));
        _loginBtn.onClick.AddListener(() => _guestButton.SetActive(false));

        _guestBtn.onClick.AddListener(async () => await ConnectToOfficialServer(false));
        _guestBtn.onClick.AddListener(() => _guestButton.SetActive(false));
        _guestBtn.onClick.AddListener(() => _loginButton.SetActive(false));

        _hostBtn.onClick.AddListener(async () => await ConnectToFallback());
        _hostBtn.onClick.AddListener(() => _fallbackButton.SetActive(false));

        // Only one choice is offered: login and guest when the server answered, the self-hosted
        // fallback otherwise.
        _loginButton.SetActive(serverAvailable);
        _guestButton.SetActive(serverAvailable);
        _fallbackButton.SetActive(!serverAvailable);
    }

    public async Task ConnectToOfficialServer(bool useToken = false)
    {
        string token = null;

        // Only the login path runs the browser flow, while guest connects with a null token. A
        // failed or expired login restores the buttons and returns before any connection is tried.
        if (useToken)
        {
            _authService.HasToken();
            SetStatus("Logging in...");

            try
            {
                token = await _authService.LoginAsync("arena");
                Debug.Log("Login successful.");
                SetStatus("Login successful!");
            }
            catch (System.Exception ex)
            {
                SetStatus("Login failed.");
                Debug.LogError(ex);
                ActivateButtons(IsServerAvailable);
                return;
            }
        }

        // Checked after login, so the _isConnecting guard covers only the runner start, not the
        // wait for the browser.
        if (!ValidateConnectionRequest())
            return;

        _isConnecting = true;
        try
        {
            SetStatus("Connecting to official server...");
            if (!await TryStartRunner(GameMode.Client, GetSessionName(GameMode.Client), token))
            {
                SetStatus("Failed to connect to official server.");
                ActivateButtons(IsServerAvailable);
            }
        }
        finally
        {
            _isConnecting = false;
        }
    }

    public async Task ConnectToFallback()
    {
        if (!ValidateConnectionRequest())
            return;

        _isConnecting = true;
        try
        {
            SetStatus("Connecting in fallback mode...");
            // AutoHostOrClient on the "room" session lets the first player host and later players
            // join that host.
            if (!await TryStartRunner(GameMode.AutoHostOrClient, GetSessionName(GameMode.AutoHostOrClient), null))
            {
                SetStatus("Failed to connect in fallback mode.");
                ActivateButtons(IsServerAvailable);
            }
        }
        finally
        {
            _isConnecting = false;
        }
    }

    private bool ValidateConnectionRequest()
    {
        if (_isConnecting)
        {
            Debug.LogWarning("Connection already in progress.");
            return false;
        }
        if (_isServer)
        {
            Debug.LogWarning("Cannot connect to server from server build.");
            return false;
        }
        return true;
    }

    private void SetStatus(string message)
    {
        if (_statusText != null)
            _statusText.text = message;
        Debug.Log(message);
    }

    private async Task CleanupExistingSystem()
    {
        // Acts only when a leftover system still has a runner. The immediate destroy removes it
        // before config loading and the new connection continue.
        if (NetSystem.Instance?.Runner != null)
        {
            await NetSystem.Instance.Runner.Shutdown();
            DestroyImmediate(NetSystem.Instance.gameObject, true);
        }
    }

    private async Task AutoConnect()
    {
        // The server starts the dedicated session. A client first tries the official server with
        // the saved token, an empty string if none is saved, and on failure falls back to a
        // self-hosted room.
        if (_isServer)
        {
            await TryStartRunner(GameMode.Server, GetSessionName(GameMode.Server), null);
        }
        else
        {
            SetStatus("Connecting to official server...");
            if (!await TryStartRunner(GameMode.Client, GetSessionName(GameMode.Client), _authService.GetToken()))
            {
                SetStatus("Falling back to client host mode...");
                await TryStartRunner(GameMode.AutoHostOrClient, GetSessionName(GameMode.AutoHostOrClient), null);
            }
        }
    }

    private string GetSessionName(GameMode mode)
    {
        // Server and Client share the "server" prefix so clients reach the dedicated session; any
        // other mode, such as AutoHostOrClient, uses "room".
        string prefix = mode == GameMode.Server || mode == GameMode.Client
            ? SESSION_PREFIX_SERVER
            : SESSION_PREFIX_ROOM;
        return $"{prefix}-{_sessionVersion}";
    }

    private async Task<bool> TryStartRunner(GameMode mode, string sessionName, string token)
    {
        GameObject system = null;
        try
        {
            // On any exception, including one from StartRunner, the created instance is destroyed
            // so the next attempt starts from a fresh copy. The method then returns false, and the
            // connect methods respond by showing the buttons again.
            system = Instantiate(_systemPrefab);
            await NetSystem.Instance.StartRunner(mode, sessionName, token);
            Debug.Log($"Network runner started in {mode} mode");

            SetStatus("Connected!");
            return true;
        }
        catch (System.Exception ex)
        {
            Debug.LogError($"Failed to start network runner in {mode} mode: {ex.Message}");
            SetStatus("Connection failed.");
            if (system != null)
            {
                DestroyImmediate(system, true);
            }
            return false;
        }
    }

    public void Exit()
    {
        Application.Quit();
    }
}
