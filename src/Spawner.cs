/*
 * A network singleton that shows damage popups locally. On the state authority only, it also
 * respawns entities and drops weapons on the ground. RespawnEntity reads what it needs from the
 * old entity, despawns it, and spawns a fresh copy for the same input authority. For players, it
 * then restores the login flag and name and updates the player's entry in NetPlayers.
 */
using UnityEngine;
using Fusion;

public class Spawner : SingletonNetwork<Spawner>
{
    public void DamagePopup(Vector2 position, float damage, bool isCritical)
    {
        // Popups use plain Instantiate rather than a network spawn, so each peer that calls this
        // sees only its own copy.
        GameObject popupObject = Instantiate(Singleton<PrefabLibrary>.Instance.Data.DamagePopupPrefab, position, Quaternion.identity);
        if (popupObject.TryGetComponent(out DamagePopup damagePopup))
        {
            damagePopup.Initialize(damage, isCritical);
        }
    }
    
    public void RespawnEntity(Entity entity)
    {
        if (!HasStateAuthority)
            return;
        
        // Store entity data to recreate it after despawning
        NetworkPrefabRef prefabRef = entity.PrefabRef;
        NetworkObject networkObject = entity.Object;
        Vector3 spawnPosition = entity.SpawnPosition;
        PlayerRef playerRef = networkObject.InputAuthority;
        
        Player player = entity.GetComponent<Player>();
        bool isPlayer = player != null;
        bool isAuthenticated = isPlayer && player.PlayerState.IsAuthenticated;
        string username = isPlayer ? player.PlayerData.Username.ToString() : null;
        Transform parentTransform = entity.transform.parent;
        
        // We do Runner.Despawn AFTER we save the entity data as Despawning removes the cached reference
        Runner.Despawn(networkObject);
        
        // The spawn callback places the new object under the old entity's parent, if it had one.
        NetworkObject newObject = Runner.Spawn(prefabRef, spawnPosition, Quaternion.identity, playerRef, (runner, obj) =>
        {
            if (parentTransform != null)
                obj.transform.SetParent(parentTransform);
        });
        
        // Without NetPlayers the restore is skipped, so a respawned player keeps the defaults of a
        // fresh spawn, such as the Guest name set in Player.Spawned.
        if (isPlayer && SingletonNetwork<NetPlayers>.Instance != null)
        {
            var newPlayer = newObject.GetComponent<Player>();
            
            // Restore data
            newPlayer.SetIsAuthenticated(isAuthenticated);
            newPlayer.SetUsername(username);
            
            // Update network player entity mapping
            SingletonNetwork<NetPlayers>.Instance.UpdatePlayerEntity(playerRef, newPlayer);
        }
    }
    
    public void SpawnWeaponOnGround(int weaponID, Vector2 position)
    {
        if (!HasStateAuthority)
            return;
        
        Runner.Spawn(Singleton<PrefabLibrary>.Instance.Data.WeaponOnGroundPrefab, position, Quaternion.identity, null, (runner, networkObject) =>
        {
            // The weapon id is set on the ground object inside the spawn call.
            networkObject.GetComponent<WeaponOnGround>().NetworkedWeaponPrefabId = weaponID;
        });
    }
}
