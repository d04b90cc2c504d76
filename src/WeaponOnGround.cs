using Fusion;
using UnityEngine;

/// <summary>
/// A dropped weapon lying on the ground until an entity picks it up.
/// </summary>
public class WeaponOnGround : NetworkBehaviour
{
    [Networked] public int NetworkedWeaponPrefabId { get; set; }

    /// <summary>
    /// Equips this weapon on the picker and removes it from the ground.
    /// </summary>
    public void Pickup(PlayerRef player, EntityEquipment equipment)
    {
        equipment.SetWeapon(NetworkedWeaponPrefabId);
        Debug.Log($"Player {player.PlayerId} picked up weapon {NetworkedWeaponPrefabId}");
        Runner.Despawn(Object);
    }
}
