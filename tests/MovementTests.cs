/*
 * Checks player movement driven by input commands: walking speed and mouse aim, sprinting with
 * stamina drain until it runs out, and dashes along the move or look direction that need enough
 * stamina. Stats reads the player's current networked stats, so a copy taken earlier keeps the
 * starting values.
 */
using UnityEngine;
using Xunit;

public class MovementTests
{
    private static EntityData.NetworkStats Stats(Player player) => player.Entity.NetworkedStats;

    [Fact]
    public void MovesAtItsSpeedAndAimsAtTheMouse()
    {
        Player player = GameHost.HostRoom();
        float speed = Stats(player).movementSpeed;

        GameHost.Do("hold Move 1 0", "wait 1", "release Move");
        // Starting from x = 0, one second at movement speed ends at x equal to the speed, within
        // one decimal place.
        Assert.Equal(speed, player.transform.position.x, 1);

        // The mouse straight above the screen's middle aims the player up.
        Vector3 camera = Camera.main.transform.position;
        // The screen point is worked out as 960, 540 for the camera's centre plus 100 pixels per
        // world unit, placed three units above the player, so the look direction should point
        // almost straight up.
        GameHost.Do($"hold Look {960 + (player.transform.position.x - camera.x) * 100f} {540 + (player.transform.position.y + 3f - camera.y) * 100f}");
        GameHost.Run(0.1f);
        Vector2 look = player.Entity.NetworkedState.lookDirection;
        Assert.True(look.y > 0.9f, $"look {look}");
    }

    [Fact]
    public void SprintNeedsAPressAndHoldDrainsStaminaAndStopsWhenItRunsOut()
    {
        Player player = GameHost.HostRoom();
        var stats = Stats(player);

        GameHost.Do("hold Move 0 1", "hold Sprint", "wait 1");
        // One second of sprinting covers speed times the sprint multiplier, and uses one second's
        // worth of sprint stamina.
        Assert.Equal(stats.movementSpeed * stats.sprintMultiplier, player.transform.position.y, 0);
        Assert.Equal(stats.staminaMax - stats.staminaSprintConsumption, Stats(player).staminaCurrent, 0);

        // Running for maximum stamina divided by the per-second cost drains it completely, with
        // the first second already spent as margin; for example, 100 / 20 = 5 seconds.
        GameHost.Run(stats.staminaMax / stats.staminaSprintConsumption);
        Assert.False(player.Entity.NetworkedState.isSprintEnabled);
        // Still held, but spent: walking speed, and stamina comes back.
        float y = player.transform.position.y;
        float stamina = Stats(player).staminaCurrent;
        GameHost.Run(1f);
        // With stamina spent, one more second covers plain walking speed even though Sprint is
        // still held.
        Assert.Equal(stats.movementSpeed, player.transform.position.y - y, 1);
        Assert.True(Stats(player).staminaCurrent > stamina);
    }

    [Fact]
    public void DashesCostStaminaMoveAlongTheirDirectionAndNeedEnoughStamina()
    {
        Player player = GameHost.HostRoom();
        var stats = Stats(player);
        // Dash distance is speed times duration; for example, 20 × 0.2 = 4 units.
        float dashLength = stats.dashSpeed * stats.dashDuration;

        GameHost.Do("hold Move -1 0", "press Sprint", "release Move", "press DashToMoveDirection", "wait 0.3");
        float x = player.transform.position.x;
        // The move dash goes left from the origin; the range allows half a unit of overshoot and
        // 0.2 units of shortfall.
        Assert.InRange(x, -dashLength - 0.5f, -dashLength + 0.2f);

        // Mouse to the right of the player: the look dash goes right.
        GameHost.Do("hold Look 1500 540", "press DashToLookDirection", "wait 0.3");
        Assert.True(player.transform.position.x > x + dashLength - 0.5f);

        var entity = player.Entity;
        var low = entity.NetworkedStats;
        // Stamina is set one below the dash cost, and regeneration to zero so that it cannot
        // refill during the wait.
        low.staminaCurrent = stats.staminaDashConsumption - 1f;
        low.staminaRegeneration = 0f;
        entity.NetworkedStats = low;
        x = player.transform.position.x;
        GameHost.Do("press DashToLookDirection", "wait 0.3");
        // The refused dash leaves both position and stamina unchanged.
        Assert.Equal(x, player.transform.position.x, 2);
        Assert.Equal(low.staminaCurrent, entity.NetworkedStats.staminaCurrent, 2);
    }
}
