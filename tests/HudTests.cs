/*
 * Checks HUD behaviour in a hosted room: the guest's chat refusal message and its fade, the
 * hold-and-release expression picker and its block while chatting, and the menu, debug panel,
 * settings toggles, version text and button hover and press animation. Text reads a TextMeshPro
 * label by object name and gives null when no object of that name is found.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class HudTests
{
    private static string Text(string name) => GameHost.Active(name)?.GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void GuestChatShowsTheLoginMessageThatFadesAway()
    {
        GameHost.HostRoom();
        GameHost.Do("press Chat");

        // A guest pressing Chat gets the login message, and no chat input panel opens.
        Assert.Equal("You need to be logged in to use chat.", Text("FloatingMessageText"));
        Assert.Null(GameHost.Active("ChatInputPanel"));
        // Five and a half seconds later the floating message object is gone.
        GameHost.Run(5.5f);
        Assert.Null(GameHost.Active("FloatingMessageText"));
    }

    [Fact]
    public void HoldingTheKeyOpensThePickerAndReleasingPlaysTheChoiceButNotWhileChatting()
    {
        Player player = GameHost.HostRoom();
        var animator = player.GetComponent<Animator>();

        GameHost.Do("hold Expression", "wait 0.1");
        Assert.NotNull(GameHost.Active("ExpressionSelection"));
        GameHost.Do("click Love", "release Expression");
        Assert.Null(GameHost.Active("ExpressionSelection"));
        // TriggersSet[^1] is the most recent animator trigger, which must be the chosen
        // expression.
        Assert.Equal("Love", animator.TriggersSet[^1]);

        // Once chat has started, the same hold, click and release sequence must set no new
        // trigger, so the trigger count stays the same.
        player.Entity.EntityExpression.StartChat();
        int count = animator.TriggersSet.Count;
        GameHost.Do("hold Expression", "wait 0.1", "click Sad", "release Expression");
        Assert.Equal(count, animator.TriggersSet.Count);
    }

    [Fact]
    public void MenuDebugPanelsSettingsVersionAndButtonsWork()
    {
        Player player = GameHost.HostRoom();
        Assert.Equal("v" + Application.version, Text("HUDVersionText"));
        Assert.Null(GameHost.Active("Menu"));

        GameHost.Do("press Debug", "wait 2.1");
        // The debug panel reports 60 fps, 0 ms ping for the host, and the player's position at the
        // origin.
        Assert.Equal("60fps", Text("FpsText"));
        Assert.Equal("0ms", Text("PingText"));
        Assert.Equal("0.00, 0.00", Text("PositionText"));

        // Turning on the bars-always-on toggle shows the health bar; turning on smooth camera is
        // followed by moving to check that the camera still ends on the player's x.
        GameHost.Do("press Menu", "click BarsAlwaysOnToggle", "click SmoothCameraToggle", "wait 0.1");
        Assert.True(GameHost.Active("HealthBar").activeSelf);
        GameHost.Do("hold Move 1 0", "wait 0.5");
        Assert.Equal(player.transform.position.x, Camera.main.transform.position.x, 3);

        // Hovering grows the button, pressing shrinks it.
        var quit = GameHost.Active("QuitButton");
        var animation = quit.GetComponent<ButtonAnimation>();
        // The pointer handlers are called directly, without real mouse input, and the scale is
        // read after half a second of animation.
        animation.OnPointerEnter(new PointerEventData());
        GameHost.Run(0.5f);
        Assert.True(quit.transform.localScale.x > 1.05f);
        animation.OnPointerDown(new PointerEventData());
        GameHost.Run(0.5f);
        Assert.True(quit.transform.localScale.x < 0.95f);

        // Pressing Menu and Debug again closes both panels.
        GameHost.Do("press Menu", "press Debug");
        Assert.Null(GameHost.Active("Menu"));
        Assert.Null(GameHost.Active("Debug"));
    }
}
