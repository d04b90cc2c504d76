using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Starts the program as the example does and drives it with the example's commands.
/// </summary>
internal static class GameHost
{
    /// <summary>
    /// Sessions of this test run only, so a game running on the machine is not met.
    /// </summary>
    public static readonly string SessionsFolder = Path.Combine(Path.GetTempPath(), "game-tests-sessions");

    /// <summary>
    /// A session that an earlier run left open when its process ended is forgotten.
    /// </summary>
    static GameHost()
    {
        if (Directory.Exists(SessionsFolder))
            Directory.Delete(SessionsFolder, true);
    }

    public static void Start(bool autoStart = false)
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", Path.Combine(Path.GetTempPath(), "game-tests-prefs"));
        Environment.SetEnvironmentVariable("FUSION_SESSIONS_DIR", SessionsFolder);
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
        RunUntil(() => LocalPlayer != null);
        return LocalPlayer;
    }

    public static Player LocalPlayer => NetPlayers.Instance?.GetLocalPlayer();

    public static GameObject Active(string name) => UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsSortMode.None)
        .Select(t => t.gameObject).FirstOrDefault(go => go.name == name);
}

/// <summary>
/// Reaching into the scene the way the jobs' tests need.
/// </summary>
internal static class Scene
{
    public static T Find<T>(System.Func<T, bool> match = null) where T : UnityEngine.Object
        => UnityEngine.Object.FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault(match ?? (_ => true));

    public static Enemy Enemy(bool aggressive) => Find<Enemy>(e => e.IsAggressive == aggressive && e.Object.IsValid);

    /// <summary>
    /// Stops an enemy's AI and puts it at a spot, so a test can hit it where it stands.
    /// </summary>
    public static Entity Dummy(Vector2 position)
    {
        Enemy enemy = Enemy(false);
        enemy.enabled = false;
        enemy.transform.position = position;
        enemy.GetComponent<Rigidbody2D>().linearVelocity = Vector2.zero;
        var entity = enemy.GetComponent<Entity>();
        SetStats(entity, stats =>
        {
            stats.healthRegeneration = 0f;
            return stats;
        });
        return entity;
    }

    public static void SetStats(Entity entity, System.Func<EntityData.NetworkStats, EntityData.NetworkStats> change)
    {
        entity.NetworkedStats = change(entity.NetworkedStats);
    }

    /// <summary>
    /// The screen position of a world point for the Look action.
    /// </summary>
    public static string LookAt(Vector2 point)
    {
        Vector3 camera = Camera.main.transform.position;
        return $"hold Look {960 + (point.x - camera.x) * 100f} {540 + (point.y - camera.y) * 100f}";
    }
}
