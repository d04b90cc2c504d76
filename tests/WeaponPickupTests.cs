/*
 * Spawns a ground weapon and presses the pickup key twice: first out of range, then after moving
 * the entity within range. On pickup, the entity takes the weapon's stats but keeps its health and
 * stamina as shares of the new maxima.
 */
using UnityEngine;
using Xunit;

public class WeaponPickupTests
{
    [Fact]
    public void PickingUpAWeaponInRangeEquipsItKeepingHealthAndStaminaShares()
    {
        Player player = GameHost.HostRoom();
        Entity entity = player.Entity;
        // Weapon id 1 lies at x = 5. The first press must not reach it.
        Spawner.Instance.SpawnWeaponOnGround(1, new Vector2(5f, 0f));
        GameHost.Run(0.1f);

        // Out of range: nothing happens.
        GameHost.Do("press WeaponPickup", "wait 0.1");
        Assert.Equal(0, entity.NetworkedEquipment.weaponID);
        Assert.NotNull(Scene.Find<WeaponOnGround>());

        // Sets health to 1/2 and stamina to 1/4, with no regeneration, so any change after pickup
        // comes from the club's stats.
        Scene.SetStats(entity, stats =>
        {
            stats.healthCurrent = stats.healthMax / 2f;
            stats.staminaCurrent = stats.staminaMax / 4f;
            stats.healthRegeneration = 0f;
            stats.staminaRegeneration = 0f;
            return stats;
        });
        // At x = 4 the weapon is one unit away, and the next press picks it up.
        entity.transform.position = new Vector3(4f, 0f, 0f);
        GameHost.Do("press WeaponPickup", "wait 0.1");

        var club = PrefabLibrary.Instance.GetWeaponPrefabById(1).GetComponent<Weapon>().WeaponData.entityStats;
        Assert.Equal(1, entity.NetworkedEquipment.weaponID);
        Assert.Equal(club.healthMax, entity.NetworkedStats.healthMax);
        // The new weapon's own regeneration runs from the tick it is equipped.
        Assert.InRange(entity.NetworkedStats.healthCurrent, club.healthMax / 2f, club.healthMax / 2f + 0.5f);
        Assert.InRange(entity.NetworkedStats.staminaCurrent, club.staminaMax / 4f, club.staminaMax / 4f + 1.5f);
        Assert.Equal(club.movementSpeed, entity.NetworkedStats.movementSpeed);
        Assert.Null(Scene.Find<WeaponOnGround>());
        Assert.Equal("Club(Clone)", entity.GetComponentInChildren<Weapon>().name);
    }
}
