using TMPro;
using UnityEngine;
using Xunit;

public class AreaTests
{
    private static AreaAnnouncement[] Announcements() => Object.FindObjectsByType<AreaAnnouncement>(FindObjectsSortMode.None);

    [Fact]
    public void EnteringAnAreaAnnouncesItFadingInAndOutWithThePvPMarkAndSetsThePvPFlag()
    {
        Player player = GameHost.HostRoom();
        Assert.Equal("Meadow", AreaManager.Instance.CurrentArea?.areaName);

        // Holding Move right for 3 seconds walks from Meadow into Arena; the 0.1 s wait lets the
        // entry be handled.
        GameHost.Do("hold Move 1 0", "wait 3", "release Move", "wait 0.1");
        Assert.Equal("Arena", AreaManager.Instance.CurrentArea?.areaName);
        Assert.True(player.PlayerState.IsPVP);
        AreaAnnouncement announcement = Assert.Single(Announcements());
        Assert.Equal("Arena", announcement.GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.NotNull(GameHost.Active("PvPIndicator"));
        // Read just after entering, the announcement is still fading in, so alpha must be strictly
        // between 0.01 and 0.99. After 1.5 s it must be fully shown, and 5 s later it must be
        // gone.
        float fadingIn = announcement.GetComponent<CanvasGroup>().alpha;
        Assert.InRange(fadingIn, 0.01f, 0.99f);
        GameHost.Run(1.5f);
        Assert.Equal(1f, announcement.GetComponent<CanvasGroup>().alpha);
        GameHost.Run(5f);
        Assert.Empty(Announcements());

        GameHost.Do("hold Move -1 0", "wait 3", "release Move", "wait 0.1");
        Assert.Equal("Meadow", AreaManager.Instance.CurrentArea?.areaName);
        Assert.False(player.PlayerState.IsPVP);
        Assert.Null(GameHost.Active("PvPIndicator"));
    }

    [Fact]
    public void ANewAnnouncementReplacesTheOldOneAndTheSameAreaIsNotAnnouncedTwice()
    {
        Player player = GameHost.HostRoom();
        GameHost.Do("hold Move 1 0", "wait 3", "hold Move -1 0", "wait 3", "release Move", "wait 0.1");
        // Going to Arena and back must leave one announcement, and it must be Meadow's, so the
        // newer one replaced the older.
        Assert.Equal("Meadow", Assert.Single(Announcements()).GetComponentInChildren<TextMeshProUGUI>().text);

        var meadow = GameHost.Active("MeadowBoundary").GetComponent<Collider2D>();
        AreaAnnouncement current = Announcements()[0];
        // Entering Meadow's boundary again while already in Meadow must keep the same announcement
        // object.
        AreaManager.Instance.OnBoundaryEntered(meadow);
        GameHost.Run(0.1f);
        Assert.Same(current, Assert.Single(Announcements()));
    }
}
