/*
 * Checks combat inside a self-hosted room. Each test hosts through GameHost.HostRoom and takes a
 * target from the scene. Attacks come either from input commands sent through GameHost.Do or from
 * direct calls to Weapon.OnCollision. The tests then read the networked stats, transforms and
 * spawned objects to check stamina cost, damage range and crits, the PvP gate on player hits, and
 * death, weapon drop and respawn.
 */
using Fusion;
using UnityEngine;
using Xunit;

public class CombatTests
{
    [Fact]
    public void AnAimedAttackCostsStaminaAndHitsWithRolledDamageKnockbackAndAPopup()
    {
        Player player = GameHost.HostRoom();
        Entity target = Scene.Dummy(new Vector2(1f, 0f));
        // The stats are read before the attack so their damage range and crit multiplier can bound
        // the health the target loses.
        var weapon = player.Entity.GetComponentInChildren<Weapon>().WeaponData.stats;

        // Look is held at the target's screen point before Attack is pressed, so the swing is
        // aimed at the dummy one unit to the right.
        GameHost.Do(Scene.LookAt(target.transform.position), "press Attack", "wait 0.3");

        // Stamina should be exactly one attack's cost below its maximum, to one decimal place; for
        // example, a maximum of 100 and a cost of 10 leaves 90.
        Assert.Equal(player.Entity.NetworkedStats.staminaMax - player.Entity.NetworkedStats.staminaAttackConsumption, player.Entity.NetworkedStats.staminaCurrent, 1);
        // Scene.Dummy set the target's regeneration to zero, so the gap between maximum and
        // current health is the damage dealt.
        float lost = target.NetworkedStats.healthMax - target.NetworkedStats.healthCurrent;
        // The lower bound is the truncated minimum roll and the upper bound is a crit on the
        // maximum roll, so a plain hit and a crit both pass.
        Assert.InRange(lost, (int)weapon.DamageRange.x, weapon.DamageRange.y * weapon.CritMultiplier);
        // The dummy started at x = 1, so ending past 1.1 means it moved in the +x direction, away
        // from the player.
        Assert.True(target.transform.position.x > 1.1f, "knocked back away from the weapon");
        Assert.NotNull(Scene.Find<DamagePopup>());
    }

    [Fact]
    public void DamageRollsInTheWeaponsRangeAndACritMultipliesIt()
    {
        Player player = GameHost.HostRoom();
        Entity target = Scene.Dummy(new Vector2(1f, 0f));
        Weapon weapon = player.Entity.GetComponentInChildren<Weapon>();
        var collider = target.BodyCollider.GetComponent<Collider2D>();
        // A fixed seed makes the twenty rolls in each pass the same on every run.
        Random.InitState(7);

        // A crit chance of 0 rules out crits and a chance of 1 makes every hit a crit, so each
        // pass knows its multiplier.
        foreach (float critChance in new[] { 0f, 1f })
        {
            weapon.WeaponData.stats.CritChance = critChance;
            float multiplier = critChance > 0f ? weapon.WeaponData.stats.CritMultiplier : 1f;
            for (int i = 0; i < 20; i++)
            {
                // Health is refilled before each hit so that the measured loss belongs to that hit
                // alone.
                target.SetHealthCurrent(target.NetworkedStats.healthMax);
                weapon.OnCollision(collider);
                float damage = target.NetworkedStats.healthMax - target.NetworkedStats.healthCurrent;
                // Damage must be a whole number: truncating it to int must leave it unchanged.
                Assert.Equal((int)damage, damage);
                // Both ends are scaled by the multiplier and the lower end is truncated; a minimum
                // of 5 with a multiplier of 1.5 gives a lower bound of 7.
                Assert.InRange(damage, (int)(weapon.WeaponData.stats.DamageRange.x * multiplier), weapon.WeaponData.stats.DamageRange.y * multiplier);
            }
        }
    }

    [Fact]
    public void HitsBetweenPlayersLandOnlyWhenBothArePvP()
    {
        Player player = GameHost.HostRoom();
        // A second player is spawned from the real player prefab at x = 1, with input authority
        // for player ref 9 so that it is not the local player.
        NetworkObject spawned = NetSystem.Instance.Runner.Spawn(NetworkPrefab(), new Vector3(1f, 0f, 0f), Quaternion.identity, new PlayerRef(9));
        Player other = spawned.GetComponent<Player>();
        // Six frames let the spawned player finish starting up before it is hit.
        GameHost.Run(0.1f);
        Weapon weapon = player.Entity.GetComponentInChildren<Weapon>();
        var collider = other.Entity.BodyCollider.GetComponent<Collider2D>();

        // Each row is (attacker PvP, target PvP, expected hit), and only the row where both are
        // true expects damage.
        foreach (var (mine, theirs, lands) in new[] { (false, false, false), (true, false, false), (false, true, false), (true, true, true) })
        {
            // Health is reset to 100 for every row, so a landed hit shows up as health below 100.
            other.Entity.SetHealthCurrent(100f);
            player.SetIsPVP(mine);
            other.SetIsPVP(theirs);
            weapon.OnCollision(collider);
            Assert.Equal(lands, other.Entity.NetworkedStats.healthCurrent < 100f);
        }
    }

    /// <summary>
    /// Reads NetPlayers' private _playerPrefab field by reflection; if that field is renamed,
    /// GetField returns null and GetValue throws.
    /// </summary>
    private static NetworkPrefabRef NetworkPrefab() => (NetworkPrefabRef)typeof(NetPlayers)
        .GetField("_playerPrefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
        .GetValue(NetPlayers.Instance);

    [Fact]
    public void DeathCountsDownRespawnsAtTheSpawnPointAndCanDropTheWeapon()
    {
        GameHost.HostRoom();
        Enemy enemy = Scene.Enemy(true);
        Entity entity = enemy.GetComponent<Entity>();
        Vector2 spawn = entity.SpawnPosition;
        // A drop chance of 1 makes the weapon drop on this death certain.
        entity.DropWeaponChance = 1f;
        // The enemy is moved far from its spawn point, so the drop position and the respawn
        // position can each be told apart from it.
        entity.transform.position = new Vector3(5f, 25f, 0f);

        // A damage amount this large is meant to kill outright; the next assertions expect the
        // dying state.
        entity.TakeDamage(1000f, false);
        GameHost.Run(0.1f);
        Assert.True(entity.NetworkedState.isDying);
        entity.SetLookDirection(new Vector2(1f, 0f));
        entity.Attack();
        Assert.False(entity.NetworkedState.isAttacking, "a dying entity cannot attack");
        // Just after death, the countdown shown above the entity reads 3.
        Assert.Equal("3", entity.GetComponentInChildren<EntityDisplay>().DeathTimerText.text);
        WeaponOnGround dropped = Scene.Find<WeaponOnGround>();
        Assert.Equal(enemy.WeaponID, dropped.NetworkedWeaponPrefabId);
        // The dropped weapon lies exactly where the entity died.
        Assert.Equal(new Vector2(5f, 25f), (Vector2)dropped.transform.position);

        // After the death time, the dead object is destroyed, and Unity's overloaded == then
        // reports it as null.
        GameHost.Run(entity.NetworkedConstants.deathTime + 0.1f);
        Assert.True(entity == null);
        // The respawn is a new aggressive enemy. It must be alive, at full health, within one unit
        // of the recorded spawn point, and assigned a zone again.
        Entity respawned = Scene.Enemy(true).GetComponent<Entity>();
        Assert.False(respawned.NetworkedState.isDying);
        Assert.Equal(respawned.NetworkedStats.healthMax, respawned.NetworkedStats.healthCurrent);
        Assert.True(Vector2.Distance(spawn, respawned.transform.position) < 1f);
        Assert.NotNull(respawned.GetComponent<Enemy>().Zone);
    }
}
