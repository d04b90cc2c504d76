/*
 * Runs the client against a dedicated server started by ServerProcess with the shared test secret.
 * Each test joins as a guest, through a browser login, or with a stored token, then reads the
 * server's log lines and show output. Join waits for both sides: the local runner must be a
 * running client and the server must have logged that player's join.
 */
using System;
using System.IO;
using System.Net.Http;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class OfficialServerTests
{
    private const string Secret = MiniTokenValidatorTests.Secret;

    /// <summary>
    /// True only when the runner exists, is running and is in Client mode.
    /// </summary>
    private static bool JoinedAsClient() => NetSystem.Instance?.Runner != null && NetSystem.Instance.Runner.IsRunning && NetSystem.Instance.Runner.GameMode == Fusion.GameMode.Client;

    /// <summary>
    /// Waits until this client has joined and the server has raised its join.
    /// </summary>
    private static void Join(ServerProcess server)
    {
        // Waiting for the server's join line as well ensures that show reports the new player.
        GameHost.RunUntil(() => JoinedAsClient() && server.Saw($"Player {NetSystem.Instance.Runner.LocalPlayer.PlayerId} joined"));
    }

    [Fact]
    public void ClientsFindTheDedicatedServerAndJoinAsGuestsWhoseJoiningAndLeavingItSees()
    {
        // The using declaration stops the server when the test ends, even if an assertion fails.
        using var server = new ServerProcess(Secret);
        GameHost.Start();

        // With the server reachable, the start screen offers login and guest play, and hides the
        // self-hosted room button.
        Assert.Equal("Server available!", GameHost.Active("StatusText").GetComponent<TextMeshProUGUI>().text);
        Assert.NotNull(GameHost.Active("LoginButton"));
        Assert.Null(GameHost.Active("FallbackButton"));

        GameHost.Do("click GuestButton");
        Join(server);
        Assert.Equal("server-" + Application.version, NetSystem.Instance.Runner.SessionName);
        // The guest appears in the server's show output with full health and stamina, a sword, and
        // not signed in.
        Assert.Contains("entity Guest_2 at (0.00, 0.00) health 100/100 stamina 100/100 weapon Sword look (0.00, 0.00) signed-in no", server.Show());

        GameHost.Do("press Menu", "click QuitButton");
        // Quitting from the menu must make the server log the leave and drop the guest from show.
        GameHost.RunUntil(() => server.Saw("Player 2 left"));
        Assert.DoesNotContain("Guest_2", server.Show());
    }

    [Fact]
    public void BrowserLoginJoinsTheServerSignedIn()
    {
        using var server = new ServerProcess(Secret);
        int port = SignInTests.FreePort();
        // The sign-in server exists from here but only listens after Start is called further down.
        using var signIn = new SignInServer(port, Secret, TimeSpan.FromMinutes(1));
        // Points the client's login at the local sign-in server; it is cleared in finally so later
        // tests do not inherit it.
        Environment.SetEnvironmentVariable("ARENA_AUTH_URL", $"http://127.0.0.1:{port}");
        TextWriter console = Console.Out;
        var printed = new StringWriter();
        // Console output is captured so the login URL printed by the client can be read;
        // Synchronized makes the writer safe to use from more than one thread.
        Console.SetOut(TextWriter.Synchronized(printed));
        try
        {
            // A login that fails, here with the sign-in service not yet up, offers the buttons again.
            GameHost.Start();
            GameHost.Do("click LoginButton");
            GameHost.RunUntil(() => GameHost.Active("LoginButton") != null);
            Assert.Equal("Login failed.", GameHost.Active("StatusText").GetComponent<TextMeshProUGUI>().text);
            Assert.NotNull(GameHost.Active("GuestButton"));

            signIn.Start();
            GameHost.Do("click LoginButton");
            GameHost.RunUntil(() => printed.ToString().Contains("/login?token="));
            // The URL is taken from after "Open in a browser: " up to the end of that line.
            string url = printed.ToString().Split("Open in a browser: ")[1].Split('\n')[0].Trim();
            // Requesting the URL with a user parameter stands in for the browser completing the
            // login.
            new HttpClient().GetStringAsync(url + "&user=carol").Wait();
            Join(server);
        }
        finally
        {
            Console.SetOut(console);
            Environment.SetEnvironmentVariable("ARENA_AUTH_URL", null);
        }

        // The token stored by AuthService validates against the secret and names the user who
        // signed in.
        Assert.True(MiniTokenValidator.Validate(new AuthService().GetToken(), Secret, out string userId));
        Assert.Equal("carol", userId);
        Assert.Matches("signed-in yes pvp no user carol", server.Show());
    }

    [Fact]
    public void AutoStartJoinsWithTheStoredTokenAndALostServerReturnsToTheStartWhichHostsTheRoom()
    {
        using var server = new ServerProcess(Secret);
        // The prefs folder is set before the token is stored, so GameHost.Start reads the same
        // folder.
        Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", Path.Combine(Path.GetTempPath(), "game-tests-prefs"));
        PlayerPrefs.SetString("arena_token", LoginToken.Create("dave", DateTimeOffset.UtcNow.ToUnixTimeSeconds(), Secret));
        GameHost.Start(autoStart: true);
        Join(server);
        Assert.Matches("signed-in yes pvp no user dave", server.Show());

        // The server is stopped mid-session; the later Dispose at the end of the using returns at
        // once because of its stopped flag.
        server.Dispose();
        GameHost.RunUntil(() => GameHost.Active("AlertMessage") != null);
        Assert.Equal("Connection lost.", GameHost.Active("AlertMessage").GetComponent<TextMeshProUGUI>().text);
        GameHost.Do("click ConfirmButton");
        // After the alert is confirmed, with no server left, the client hosts the self-hosted room
        // and spawns a local player.
        GameHost.RunUntil(() => SceneManager.ActiveSceneName == nameof(SceneName.Game) && GameHost.LocalPlayer != null);
        Assert.Equal("room-" + Application.version, NetSystem.Instance.Runner.SessionName);
    }
}
