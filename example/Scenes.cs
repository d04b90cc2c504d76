// Host part: the two scenes, Bootstrap (build index 0) and Game (index 1), as the editor's scene
// files would hold them.
using Fusion;
using UnityEngine;
using UnityEngine.EventSystems;
using static SceneKit;

internal sealed class Scenes
{
    private readonly Assets _assets;
    private readonly bool _autoStart;

    public Scenes(Assets assets, bool autoStart)
    {
        _assets = assets;
        _autoStart = autoStart;
    }

    public void BuildBootstrap()
    {
        Make("EventSystem").AddComponent<EventSystem>();
        // This is the same InputActionAsset that Host presses and holds, which is how typed
        // commands reach the game.
        Make("InputManager").AddComponent<InputManager>().Set("_inputActions", _assets.InputActions);
        Make("PlayerProfileManager").AddComponent<PlayerProfileManager>();

        GameObject canvas = Make("Canvas");
        var bootstrap = Make("Bootstrap").AddComponent<Bootstrap>();
        bootstrap.Set("_appSettings", _assets.AppSettings)
            .Set("_statusText", Text("StatusText", canvas.transform))
            .Set("_systemPrefab", _assets.SystemPrefab)
            .Set("_loginButton", Button("LoginButton", canvas.transform).gameObject)
            .Set("_loginButtonStatus", Text("LoginButtonStatus", canvas.transform, "Log in through your browser").gameObject)
            .Set("_guestButton", Button("GuestButton", canvas.transform).gameObject)
            .Set("_fallbackButton", Button("FallbackButton", canvas.transform).gameObject)
            .Set("_exitButton", Button("ExitButton", canvas.transform, bootstrap.Exit).gameObject)
            .Set("_autoStart", _autoStart);
        Make("VersionDisplay", canvas.transform).AddComponent<VersionDisplay>().Set("_versionText", Text("VersionText", canvas.transform));
    }

    public void BuildGame()
    {
        GameObject cameraObject = Make("Main Camera");
        // The tag is what lets Camera.main find this camera, which Host's screen relies on.
        cameraObject.tag = "MainCamera";
        // At z -10 the camera sits behind everything placed at z 0.
        cameraObject.transform.position = new Vector3(0f, 0f, -10f);
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<CameraFollow>();
        Make("EventSystem").AddComponent<EventSystem>();

        Make("GameManager").AddComponent<GameManager>();
        Make("SettingsManager").AddComponent<SettingsManager>().Set("_settingsData", _assets.Settings);
        Make("PrefabLibrary").AddComponent<PrefabLibrary>().Data = _assets.Library;
        Make("NetInputManager").AddComponent<NetInputManager>();
        NetworkObject("NetPlayers").AddComponent<NetPlayers>().Set("_playerPrefab", new NetworkPrefabRef(_assets.PlayerPrefab));
        NetworkObject("Spawner").AddComponent<Spawner>();

        GameObject canvas = Make("Canvas");
        var alerts = Make("AlertManager").AddComponent<AlertManager>();
        alerts.AlertPrefab = _assets.AlertPrefab;
        alerts.AlertMountPoint = Make("Alerts", canvas.transform).transform;
        var messages = Make("FloatingMessageManager").AddComponent<FloatingMessageManager>();
        messages.FloatingMessagePrefab = _assets.FloatingMessagePrefab;
        messages.FloatingMessageMountPoint = Make("FloatingMessages", canvas.transform).transform;

        BuildChat(canvas.transform);
        BuildAreas(canvas.transform);
        BuildUI(canvas.transform);
        BuildUsernamePrompt(canvas.transform);
        BuildEnemies();
    }

    /// <summary>
    /// Scene objects with a NetworkObject are attached and get Spawned from the runner once the
    /// Game scene has finished loading, not at build time.
    /// </summary>
    private static GameObject NetworkObject(string name)
    {
        GameObject go = Make(name);
        go.AddComponent<NetworkObject>();
        return go;
    }

    private static void BuildChat(Transform canvas)
    {
        GameObject inputPanel = Make("ChatInputPanel", canvas, false);
        GameObject messagePanel = Make("ChatMessagePanel", canvas);
        NetworkObject("ChatHandler").AddComponent<ChatHandler>()
            .Set("_inputPanel", inputPanel)
            .Set("_inputField", Make("ChatInput", inputPanel.transform).AddComponent<TMPro.TMP_InputField>())
            .Set("_messagePanel", messagePanel)
            .Set("_messageDisplay", Text("ChatMessages", messagePanel.transform));
    }

    /// <summary>
    /// Two areas side by side with a gap between them; the Arena is PvP.
    /// </summary>
    private void BuildAreas(Transform canvas)
    {
        var areas = new AreaManager.Area[2];
        string[] names = { "Meadow", "Arena" };
        for (int i = 0; i < 2; i++)
        {
            GameObject boundary = Make(names[i] + "Boundary");
            boundary.layer = Assets.AreaBoundaryLayer;
            // The boxes are 20 wide and centred at x 0 and x 24. The Meadow covers -10 to 10 and
            // the Arena 14 to 34, leaving a gap 4 units wide.
            boundary.transform.position = new Vector3(i * 24f, 0f, 0f);
            var collider = boundary.AddComponent<BoxCollider2D>();
            collider.isTrigger = true;
            collider.size = new Vector2(20f, 20f);
            areas[i] = new AreaManager.Area { areaName = names[i], isPVP = i == 1, boundary = collider };
        }
        Make("AreaManager").AddComponent<AreaManager>()
            .Set("_areaAnnouncementPrefab", _assets.AreaAnnouncementPrefab)
            .Set("_areaAnnouncementMountPoint", Make("AreaAnnouncements", canvas).transform)
            .Set("_areaBoundaryLayer", (LayerMask)(1 << Assets.AreaBoundaryLayer))
            .Set("_areas", areas);
    }

    private static void BuildUI(Transform canvas)
    {
        var ui = Make("UIManager").AddComponent<UIManager>();
        ui.UIHUD = Make("HUD", canvas);
        Make("HUDVersion", ui.UIHUD.transform).AddComponent<VersionDisplay>().Set("_versionText", Text("HUDVersionText", ui.UIHUD.transform));

        ui.UIMenu = Make("Menu", canvas);
        Make("Settings", ui.UIMenu.transform).AddComponent<SettingsHandler>()
            .Set("_smoothCameraFollowToggle", Toggle("SmoothCameraToggle", ui.UIMenu.transform))
            .Set("_entityDisplayAlwaysOnToggle", Toggle("BarsAlwaysOnToggle", ui.UIMenu.transform));
        Button("QuitButton", ui.UIMenu.transform, ui.Quit);

        ui.UIDebug = Make("Debug", canvas, false);
        Make("DebugFPS", ui.UIDebug.transform).AddComponent<DebugFPS>().fpsText = Text("FpsText", ui.UIDebug.transform);
        Make("DebugPing", ui.UIDebug.transform).AddComponent<DebugPing>().pingText = Text("PingText", ui.UIDebug.transform);
        Make("DebugPosition", ui.UIDebug.transform).AddComponent<DebugPosition>().positionText = Text("PositionText", ui.UIDebug.transform);

        ui.UIExpressionSelection = Make("ExpressionSelection", canvas, false);
        var selection = ui.UIExpressionSelection.AddComponent<ExpressionSelection>();
        // Each foreach pass gives its lambda a fresh copy of expression, so every button selects
        // its own expression.
        foreach (string expression in System.Enum.GetNames(typeof(EntityExpressionType)))
        {
            if (expression != nameof(EntityExpressionType.None))
                Button(expression, ui.UIExpressionSelection.transform, () => selection.SetCurrentExpression(expression));
        }
    }

    private static void BuildUsernamePrompt(Transform canvas)
    {
        GameObject panel = Make("SetUsername", canvas);
        var prompt = panel.AddComponent<SetUsernameUI>();
        prompt.Set("_statusText", Text("UsernameStatus", panel.transform))
            .Set("_usernameInputField", Make("UsernameInput", panel.transform).AddComponent<TMPro.TMP_InputField>());
        Button("SubmitButton", panel.transform, prompt.OnSubmit);
        Button("CancelButton", panel.transform, prompt.OnCancel);
    }

    /// <summary>
    /// A zone north of the Meadow with an aggressive and a non-aggressive enemy, as scene network
    /// objects.
    /// </summary>
    private void BuildEnemies()
    {
        GameObject zone = Make("EnemyZone");
        // At y 30 the zone is 20 units above the Meadow's top edge at y 10, so it lies inside
        // neither area.
        zone.transform.position = new Vector3(0f, 30f, 0f);
        zone.AddComponent<EnemyZone>().Set("_patrolZoneSize", new Vector2(8f, 8f)).Set("_leashDistance", 6f);
        // These enemies are built into the scene, so the runner registers them at load instead of
        // spawning them.
        foreach (GameObject prefab in new[] { _assets.EnemyPrefab, _assets.PassiveEnemyPrefab })
        {
            // The aggressive enemy starts 2 units left of the zone centre and the passive one 2
            // units right.
            GameObject enemy = Object.Instantiate(prefab, new Vector3(prefab == _assets.EnemyPrefab ? -2f : 2f, 30f, 0f), Quaternion.identity);
            // Instantiate appends "(Clone)" to the name; resetting it keeps the names Host prints
            // and clicks plain.
            enemy.name = prefab.name;
            enemy.transform.SetParent(zone.transform);
        }
    }
}
