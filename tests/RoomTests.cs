/*
 * Checks the start screen and the self-hosted room with no dedicated server. These tests cover the
 * offline status and buttons, the app id taken from the config, hosting and spawning the local
 * guest followed by the camera, and quitting back to the start and exiting.
 */
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RoomTests
{
    [Fact]
    public void OfflineStartScreenOffersOnlyTheSelfHostedRoomAndAppliesTheConfigAppId()
    {
        GameHost.Start();

        // With no server, the only option offered is the self-hosted room.
        Assert.Equal("Server unavailable.\nJoin self-hosted room.", GameHost.Active("StatusText").GetComponent<TextMeshProUGUI>().text);
        Assert.NotNull(GameHost.Active("FallbackButton"));
        Assert.Null(GameHost.Active("LoginButton"));
        Assert.Null(GameHost.Active("GuestButton"));
        // Reads Bootstrap's private _appSettings by reflection, from the first Bootstrap found, to
        // compare it with the loaded config.
        var settings = (Fusion.Photon.Realtime.PhotonAppSettings)typeof(Bootstrap)
            .GetField("_appSettings", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .GetValue(Object.FindObjectsByType<Bootstrap>(FindObjectsSortMode.None)[0]);
        Assert.Equal(AppConfigLoader.Loaded.appIdFusion, settings.AppSettings.AppIdFusion);
    }

    [Fact]
    public void SelfHostedButtonHostsTheRoomAndSpawnsTheLocalGuestThatTheCameraFollows()
    {
        Player player = GameHost.HostRoom();

        Assert.Equal(nameof(SceneName.Game), SceneManager.ActiveSceneName);
        Assert.Equal("room-" + Application.version, NetSystem.Instance.Runner.SessionName);
        Assert.Equal(GameMode.Host, NetSystem.Instance.Runner.GameMode);
        // A guest's name is Guest_ followed by the player id of its input authority.
        Assert.Equal("Guest_" + player.Object.InputAuthority.PlayerId, player.PlayerData.Username.ToString());
        Assert.True(player.HasInputAuthority);

        GameHost.Do("hold Move 1 0", "wait 2", "release Move", "wait 1");
        // Two seconds of movement must pass x = 9, which implies a speed above 4.5 units per
        // second.
        Assert.True(player.transform.position.x > 9f);
        // After one more second standing still, the camera matches the player's x to one decimal
        // place.
        Assert.Equal(player.transform.position.x, Camera.main.transform.position.x, 1);
    }

    [Fact]
    public void MenuQuitReturnsToTheStartScreenAndExitEndsTheProgram()
    {
        GameHost.HostRoom();

        GameHost.Do("press Menu", "click QuitButton");
        GameHost.Run(0.5f);

        Assert.Equal(nameof(SceneName.Bootstrap), SceneManager.ActiveSceneName);
        // Quitting shuts the network system down completely, not just the scene.
        Assert.Null(NetSystem.Instance);
        // Offline, the start screen offers the self-hosted room button again.
        GameHost.RunUntil(() => GameHost.Active("FallbackButton") != null);
        GameHost.Do("click ExitButton");
        // Exit only raises a quit request on the engine loop, which the test then reads.
        Assert.True(EngineLoop.QuitRequested);
    }
}
