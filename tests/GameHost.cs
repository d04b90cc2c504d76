using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Starts the program as the example does and drives it with the example's commands.
/// </summary>
internal static class GameHost
{
    public static void Start(bool autoStart = false)
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", Path.Combine(Path.GetTempPath(), "game-tests-prefs"));
        Host.Start(autoStart);
        RunUntil(() => Active("FallbackButton") != null || Active("GuestButton") != null || NetSystem.Instance != null);
    }

    /// <summary>
    /// Steps frames until the condition holds; file and network work finishes in real time, so
    /// this gives it up to ten seconds.
    /// </summary>
    public static void RunUntil(Func<bool> condition)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > 10)
                throw new TimeoutException("The condition did not hold within ten seconds.");
            Host.Frames(1);
            System.Threading.Thread.Sleep(1);
        }
    }

    public static void Run(float seconds) => Host.Frames((int)Math.Round(seconds * 60));

    public static void Do(params string[] commands)
    {
        foreach (string command in commands)
            Assert(Host.Execute(command));
    }

    private static void Assert(string output)
    {
        if (output.StartsWith("No ") || output.StartsWith("Unknown"))
            throw new InvalidOperationException(output);
    }

    /// <summary>
    /// Hosts the self-hosted room from the start screen and waits for the local player.
    /// </summary>
    public static Player HostRoom()
    {
        Start();
        Do("click FallbackButton");
        Run(0.2f);
        return LocalPlayer;
    }

    public static Player LocalPlayer => NetPlayers.Instance?.GetLocalPlayer();

    public static GameObject Active(string name) => UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsSortMode.None)
        .Select(t => t.gameObject).FirstOrDefault(go => go.name == name);
}
