// Host part: starts the game as the player would (Bootstrap scene first), runs frames, and carries
// out the example's typed commands, printing the screen as text.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    private static Assets _assets;

    private static InputActionAsset InputActions => _assets.InputActions;

    /// <summary>
    /// Empties the world, builds the assets, registers the scenes and loads Bootstrap.
    /// </summary>
    public static void Start(bool autoStart)
    {
        EngineLoop.Reset();
        _assets = new Assets();
        // autoStart goes no further than Bootstrap's _autoStart field.
        var scenes = new Scenes(_assets, autoStart);
        SceneManager.RegisterScene((int)SceneName.Bootstrap, nameof(SceneName.Bootstrap), scenes.BuildBootstrap);
        SceneManager.RegisterScene((int)SceneName.Game, nameof(SceneName.Game), scenes.BuildGame);
        SceneManager.LoadScene((int)SceneName.Bootstrap);
    }

    public static void Frames(int count, Action afterFrame = null)
    {
        // Stops as soon as the game has asked to quit, so frames left in a long wait are not run.
        for (int i = 0; i < count && !EngineLoop.QuitRequested; i++)
        {
            EngineLoop.Step();
            afterFrame?.Invoke();
        }
    }

    /// <summary>
    /// Carries out one command line; returns what it prints. A `wait` runs its frames through
    /// runFrames, so the program can pace them in real time.
    /// </summary>
    public static string Execute(string line, Action<int> runFrames = null)
    {
        runFrames ??= count => Frames(count);
        // The line splits into at most two parts, the command and the rest. For example, "hold
        // Move 1 -1" keeps "Move 1 -1" as its argument.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return string.Empty;
        string argument = words.Length > 1 ? words[1] : string.Empty;
        switch (words[0])
        {
            case "click":
                GameObject target = FindActive(argument);
                if (target == null)
                    return $"No active object named '{argument}'.";
                // The mouse stays down for a few frames, as a person's click does.
                EventSystem.Click(target, () => runFrames(5));
                return string.Empty;
            case "press":
                // The button is down for exactly one frame between Press and Release.
                InputActions[argument].Press();
                runFrames(1);
                InputActions[argument].Release();
                return string.Empty;
            case "hold":
                string[] parts = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Three parts set a vector value: "hold Move 1 0" sets Move to (1, 0), and it
                // stays until changed. Anything else holds a button until "release".
                if (parts.Length == 3)
                    InputActions[parts[0]].SetValue(new Vector2(Number(parts[1]), Number(parts[2])));
                else
                    InputActions[argument].Press();
                return string.Empty;
            case "release":
                InputActions[argument].Release();
                return string.Empty;
            case "type":
                // The search is unsorted, so when several fields are enabled the one chosen is not
                // fixed.
                TMP_InputField field = UnityEngine.Object.FindObjectsByType<TMP_InputField>(FindObjectsSortMode.None).FirstOrDefault(f => f.enabled);
                if (field == null)
                    return "No active input field.";
                field.text = argument;
                return string.Empty;
            case "wait":
                // Seconds are turned into frames at 60 each and rounded. "wait 0.5" runs 30
                // frames, while "wait 0.005" runs none.
                runFrames((int)Math.Round(Number(argument) * 60));
                return string.Empty;
            case "show":
                return Screen();
            case "quit":
                Application.Quit();
                return string.Empty;
            default:
                return $"Unknown command '{words[0]}'.";
        }
    }

    /// <summary>
    /// Parsing uses the invariant culture, so "0.5" reads the same on any machine. Text that is not
    /// a number throws.
    /// </summary>
    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// Prefers an object that takes clicks when several share the name.
    /// </summary>
    private static GameObject FindActive(string name)
    {
        var matches = UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Where(t => t.gameObject.name == name).Select(t => t.gameObject).ToList();
        // Gives null when nothing matches, which click reports as an error.
        return matches.FirstOrDefault(go => go.GetComponent<Button>() != null || go.GetComponent<Toggle>() != null) ?? matches.FirstOrDefault();
    }

    /// <summary>
    /// Each active text with its object's name, input fields, buttons and toggles, then each entity.
    /// </summary>
    public static string Screen()
    {
        var screen = new StringBuilder($"== {SceneManager.ActiveSceneName} (frame {Time.frameCount}) ==\n");
        foreach (TMP_Text text in UnityEngine.Object.FindObjectsByType<TMP_Text>(FindObjectsSortMode.None))
        {
            if (!text.enabled || text.text.Length == 0)
                continue;
            var group = text.GetComponentInParent<CanvasGroup>();
            // Alpha is printed only when a CanvasGroup above the text has faded it below 1.
            string alpha = group != null && group.alpha < 1f ? $" (alpha {group.alpha:F2})" : string.Empty;
            // Newlines become " / " so each text stays on one output line.
            screen.Append($"text {text.gameObject.name}: {text.text.Replace("\n", " / ")}{alpha}\n");
        }
        foreach (TMP_InputField field in UnityEngine.Object.FindObjectsByType<TMP_InputField>(FindObjectsSortMode.None))
            screen.Append($"input {field.gameObject.name}: {field.text}\n");
        foreach (Button button in UnityEngine.Object.FindObjectsByType<Button>(FindObjectsSortMode.None))
        {
            float scale = button.transform.localScale.x;
            // Scale is printed only when it differs from 1 by more than 0.005. A scale of 1.004
            // prints nothing, while 1.05 prints "(scale 1.05)".
            screen.Append($"button {button.gameObject.name}").Append(Math.Abs(scale - 1f) > 0.005f ? $" (scale {scale:F2})\n" : "\n");
        }
        foreach (Toggle toggle in UnityEngine.Object.FindObjectsByType<Toggle>(FindObjectsSortMode.None))
            screen.Append($"toggle {toggle.gameObject.name}: {(toggle.isOn ? "on" : "off")}\n");
        foreach (Entity entity in UnityEngine.Object.FindObjectsByType<Entity>(FindObjectsSortMode.None))
            screen.Append(Describe(entity)).Append('\n');
        foreach (WeaponOnGround dropped in UnityEngine.Object.FindObjectsByType<WeaponOnGround>(FindObjectsSortMode.None))
        {
            var droppedWeapon = Singleton<PrefabLibrary>.Instance?.GetWeaponPrefabById(dropped.NetworkedWeaponPrefabId);
            // If the id is unknown or there is no library, the weapon name prints empty.
            screen.Append(string.Format(CultureInfo.InvariantCulture, "on the ground {0} at ({1:F2}, {2:F2})\n", droppedWeapon?.name, dropped.transform.position.x, dropped.transform.position.y));
        }
        if (Camera.main != null)
            screen.Append(string.Format(CultureInfo.InvariantCulture, "camera at ({0:F2}, {1:F2})", Camera.main.transform.position.x, Camera.main.transform.position.y));
        return screen.ToString().TrimEnd('\n');
    }

    private static string Describe(Entity entity)
    {
        // Networked properties are read only after this check. An entity that is not yet spawned
        // shows just its object name.
        if (entity.Object == null || !entity.Object.IsValid)
            return $"entity {entity.gameObject.name} (not spawned)";
        var stats = entity.NetworkedStats;
        var state = entity.NetworkedState;
        var player = entity.GetComponent<Player>();
        var enemy = entity.GetComponent<Enemy>();
        string name = player != null ? player.PlayerData.Username.ToString() : entity.gameObject.name;
        Vector3 position = entity.transform.position;
        var weapon = Singleton<PrefabLibrary>.Instance?.GetWeaponPrefabById(entity.NetworkedEquipment.weaponID);
        string flags = string.Join(" ", new[]
        {
            state.isMoving ? "moving" : null, state.isSprintEnabled && state.isSprintHeld ? "sprinting" : null,
            state.isDashing ? "dashing" : null, state.isAttacking ? "attacking" : null,
            state.isKnockedBack ? "knocked-back" : null, state.isDying ? "dying" : null
        }.Where(f => f != null));
        var describe = new StringBuilder(string.Format(CultureInfo.InvariantCulture,
            "entity {0} at ({1:F2}, {2:F2}) health {3:F0}/{4:F0} stamina {5:F0}/{6:F0} weapon {7} look ({8:F2}, {9:F2})",
            name, position.x, position.y, stats.healthCurrent, stats.healthMax, stats.staminaCurrent, stats.staminaMax,
            weapon != null ? weapon.name : "none", state.lookDirection.x, state.lookDirection.y));
        if (flags.Length > 0)
            describe.Append(" [").Append(flags).Append(']');
        var display = entity.GetComponentInChildren<EntityDisplay>();
        if (display != null && display.HealthBar.gameObject.activeSelf)
            describe.Append($" health-bar {display.HealthBar.value:F0}/{display.HealthBar.maxValue:F0}");
        if (display != null && display.StaminaBar.gameObject.activeSelf)
            describe.Append($" stamina-bar {display.StaminaBar.value:F0}/{display.StaminaBar.maxValue:F0}");
        if (player != null)
            describe.Append($" signed-in {(player.PlayerState.IsAuthenticated ? "yes" : "no")} pvp {(player.PlayerState.IsPVP ? "yes" : "no")}");
        if (player != null && NetSystem.Instance != null && NetSystem.Instance.TryGetUserId(player.Object.InputAuthority, out string userId))
            describe.Append($" user {userId}");
        if (enemy != null && enemy.StateMachine != null)
            describe.Append($" ai {enemy.StateMachine.GetCurrentStateType()}");
        var animator = entity.GetComponent<Animator>();
        // TriggersSet keeps every trigger that was set; only the last one is printed.
        if (animator != null && animator.TriggersSet.Count > 0)
            describe.Append($" last-animation {animator.TriggersSet[^1]}");
        return describe.ToString();
    }
}
