/*
 * Each test hosts a room through NetSystem.StartRunner, passing a signed login token, and checks
 * what the signed-in player sees. HostWithToken sets the signing secret in the environment only
 * while the runner starts, then hands back the local player. The tests cover when the token is
 * accepted, the name prompt that must be passed before the HUD shows, cancelling that prompt, and
 * the chat history limits.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// A room hosted through NetSystem.StartRunner with a connection token, as the official server
/// checks it: the local player is signed in only when the token checks.
/// </summary>
public class SignedInTests
{
    internal static Player HostWithToken(string token, string secret = MiniTokenValidatorTests.Secret)
    {
        // The secret must be in the environment before NetSystem starts the runner. It is cleared
        // after the player exists, so a later host in the same test starts without it unless it
        // sets its own.
        GameHost.Start();
        Environment.SetEnvironmentVariable("ARENA_TOKEN_SECRET", secret);
        new GameObject("NetSystem").AddComponent<NetSystem>();
        Task start = NetSystem.Instance.StartRunner(GameMode.AutoHostOrClient, "room-signed-in", token);
        GameHost.RunUntil(() => start.IsCompleted && GameHost.LocalPlayer != null);
        Environment.SetEnvironmentVariable("ARENA_TOKEN_SECRET", null);
        return GameHost.LocalPlayer;
    }

    /// <summary>
    /// The token is stamped with the current Unix time in seconds, so each call makes a fresh
    /// token.
    /// </summary>
    private static string FreshToken(string user, string secret = MiniTokenValidatorTests.Secret) => LoginToken.Create(user, DateTimeOffset.UtcNow.ToUnixTimeSeconds(), secret);

    /// <summary>
    /// Returns null when no active object has that name.
    /// </summary>
    private static string Text(string name) => GameHost.Active(name)?.GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void TheTokenIsAcceptedRefusedOrMissingASecret()
    {
        Player player = HostWithToken(FreshToken("alice"));
        Assert.True(player.PlayerState.IsAuthenticated);
        Assert.True(NetSystem.Instance.TryGetUserId(player.Object.InputAuthority, out string userId));
        Assert.Equal("alice", userId);

        // A token signed with a different key must not check against the default secret.
        string otherSecret = Convert.ToBase64String(Encoding.UTF8.GetBytes("a-different-secret-0123456789"));
        Assert.False(HostWithToken(FreshToken("alice", otherSecret)).PlayerState.IsAuthenticated);
        // With secret null, the variable stays unset, so the room has no secret to check the token
        // against.
        Assert.False(HostWithToken(FreshToken("alice"), secret: null).PlayerState.IsAuthenticated);
        Assert.False(HostWithToken(null).PlayerState.IsAuthenticated);
    }

    [Fact]
    public void ASignedInPlayerIsAskedForANameThatMustNotBeEmptyAndThenShows()
    {
        Player player = HostWithToken(FreshToken("alice"));
        Assert.NotNull(GameHost.Active("SetUsername"));
        Assert.Null(GameHost.Active("HUD"));

        // A name made only of spaces counts as empty.
        GameHost.Do("type    ", "click SubmitButton");
        Assert.Equal("Username cannot be empty!", Text("UsernameStatus"));

        GameHost.Do("type Alice", "click SubmitButton", "wait 0.1");
        Assert.Equal("Username set successfully!", Text("UsernameStatus"));
        Assert.Equal("Alice", player.PlayerData.Username.ToString());
        // The prompt stays open for a while after success, so the test waits before expecting the
        // HUD.
        GameHost.Run(1.5f);
        Assert.Null(GameHost.Active("SetUsername"));
        Assert.NotNull(GameHost.Active("HUD"));
        Assert.Equal("Alice", player.GetComponentInChildren<EntityDisplay>().UserNameText.text);

        GameHost.Do("press Chat", "type  hello there ", "press Chat");
        // The expected line keeps the message's leading space but not its trailing one.
        Assert.Equal("[Alice]:  hello there", Text("ChatMessages"));
        Assert.Null(GameHost.Active("ChatInputPanel"));
    }

    [Fact]
    public void CancellingTheNamePromptDisconnects()
    {
        HostWithToken(FreshToken("alice"));
        GameHost.Do("click CancelButton", "wait 0.2");
        Assert.Equal(nameof(SceneName.Bootstrap), SceneManager.ActiveSceneName);
        Assert.Null(NetSystem.Instance);
    }

    [Fact]
    public void ChatKeepsTheLastTwentyFiveLinesAndCutsAt256()
    {
        HostWithToken(FreshToken("alice"));
        GameHost.Do("type Bob", "click SubmitButton", "wait 2");
        for (int i = 1; i <= 26; i++)
            GameHost.Do("press Chat", $"type line {i}", "press Chat");
        GameHost.Do("press Chat", "type " + new string('x', 300), "press Chat");

        string[] lines = Text("ChatMessages").Split('\n');
        Assert.Equal(25, lines.Length);
        Assert.Equal("[Bob]:  line 3", lines[0]);
        Assert.Equal("[Bob]:  " + new string('x', 256), lines[24]);
    }
}
