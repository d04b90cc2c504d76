/*
 * Checks the enemy state machine: idle and patrol, chase, attack, flee back to the leash with
 * boosted regeneration, and the temporary aggression of a non-aggressive enemy that is hit. Start
 * hosts the room, picks one enemy of the wanted kind and disables the AI of an enemy of the other
 * kind. PlaceNear then sets the player's distance along the x axis.
 */
using UnityEngine;
using Xunit;

public class EnemyTests
{
    /// <summary>
    /// Returns an enemy of the requested kind and passes the local player out through the out
    /// parameter.
    /// </summary>
    private static Enemy Start(bool aggressive, out Player player)
    {
        player = GameHost.HostRoom();
        Enemy enemy = Scene.Enemy(aggressive);
        // Disabling an enemy of the other kind keeps a second AI from acting on the player during
        // the test.
        Scene.Enemy(!aggressive).enabled = false;
        return enemy;
    }

    private static void PlaceNear(Player player, Enemy enemy, float distance)
    {
        // The offset is along x only, so the distance between player and enemy equals the distance
        // argument.
        player.transform.position = enemy.transform.position + new Vector3(distance, 0f, 0f);
    }

    [Fact]
    public void AggressiveEnemyIdlesAndPatrolsChasesInDetectionRangeAndAttacksInAttackRange()
    {
        Enemy enemy = Start(true, out Player player);
        Assert.Equal(EnemyStateType.Idle, enemy.StateMachine.GetCurrentStateType());
        // An aggressive enemy starts idle and moves into patrol on its own; RunUntil allows up to
        // ten seconds for this.
        GameHost.RunUntil(() => enemy.StateMachine.GetCurrentStateType() == EnemyStateType.Patrol);
        Assert.True(enemy.Zone.IsInPatrolZone(enemy.transform.position));

        // Half a unit outside the detection range must not trigger a chase; half a unit inside it,
        // a few frames later, must.
        PlaceNear(player, enemy, enemy.DetectionRange + 0.5f);
        GameHost.Run(0.05f);
        // NotEqual rather than Equal to Patrol, because the enemy may still be idle at this point.
        Assert.NotEqual(EnemyStateType.Chase, enemy.StateMachine.GetCurrentStateType());

        PlaceNear(player, enemy, enemy.DetectionRange - 0.5f);
        GameHost.Run(0.05f);
        Assert.Equal(EnemyStateType.Chase, enemy.StateMachine.GetCurrentStateType());

        // The enemy closes in by itself until it switches to attack, which must happen within the
        // attack range.
        GameHost.RunUntil(() => enemy.StateMachine.GetCurrentStateType() == EnemyStateType.Attack);
        Assert.True(Vector2.Distance(enemy.transform.position, player.transform.position) <= enemy.AttackRange);
        // One and a half seconds gives the attack time to land on the player.
        GameHost.Run(1.5f);
        Assert.True(player.Entity.NetworkedStats.healthCurrent < player.Entity.NetworkedStats.healthMax);

        // Past 1.2 times the attack range it chases again.
        PlaceNear(player, enemy, enemy.AttackRange * 1.3f);
        GameHost.Run(0.05f);
        Assert.Equal(EnemyStateType.Chase, enemy.StateMachine.GetCurrentStateType());
    }

    [Fact]
    public void OutsideTheLeashItFleesBackWithBoostedRegenerationThenPatrolsWhenFull()
    {
        Enemy enemy = Start(true, out _);
        Entity entity = enemy.GetComponent<Entity>();
        float regeneration = entity.NetworkedStats.healthRegeneration;
        // Health starts 20 below maximum, so the flee phase has something to regenerate.
        entity.SetHealthCurrent(entity.NetworkedStats.healthMax - 20f);
        // Twenty units from the patrol zone's centre is taken to be outside the leash zone.
        enemy.transform.position = enemy.Zone.GetPatrolZoneCenter() + new Vector2(20f, 0f);

        GameHost.Run(0.05f);
        Assert.Equal(EnemyStateType.Flee, enemy.StateMachine.GetCurrentStateType());
        // While fleeing, regeneration is ten times its normal value; once the enemy is back
        // patrolling, it is restored and health is full.
        Assert.Equal(regeneration * 10f, entity.NetworkedStats.healthRegeneration);

        GameHost.RunUntil(() => enemy.StateMachine.GetCurrentStateType() == EnemyStateType.Patrol);
        Assert.True(enemy.Zone.IsInLeashZone(enemy.transform.position));
        Assert.Equal(regeneration, entity.NetworkedStats.healthRegeneration);
        Assert.Equal(entity.NetworkedStats.healthMax, entity.NetworkedStats.healthCurrent);
    }

    [Fact]
    public void NonAggressiveEnemyIgnoresAPlayerUntilHitThenFightsAndForgetsAfterTheResetTime()
    {
        Enemy enemy = Start(false, out Player player);
        Entity entity = enemy.GetComponent<Entity>();
        PlaceNear(player, enemy, 3f);
        GameHost.Run(0.5f);
        // A non-aggressive enemy three units away neither targets nor chases the player.
        Assert.False(enemy.ShouldTargetPlayer(player));
        Assert.NotEqual(EnemyStateType.Chase, enemy.StateMachine.GetCurrentStateType());

        // Passing the player's entity as the attacker is what makes the enemy start targeting that
        // player.
        entity.TakeDamage(1f, false, player.Entity);
        GameHost.Run(0.1f);
        Assert.True(enemy.ShouldTargetPlayer(player));
        // Right after the hit the enemy may still be chasing or already attacking, so either state
        // passes.
        Assert.Contains(enemy.StateMachine.GetCurrentStateType(), new[] { EnemyStateType.Chase, EnemyStateType.Attack });

        // Far away, the enemy is no longer engaged and the timer runs out.
        player.transform.position = new Vector3(0f, 0f, 0f);
        // One second before the reset time the player is still targeted; 1.5 seconds later the
        // reset time has passed and the player is forgotten.
        GameHost.Run(enemy.AggressionResetTime - 1f);
        Assert.True(enemy.ShouldTargetPlayer(player));
        GameHost.Run(1.5f);
        Assert.False(enemy.ShouldTargetPlayer(player));
    }
}
