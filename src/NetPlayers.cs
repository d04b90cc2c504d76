/*
 * Keeps a networked map from each PlayerRef to its spawned Player object. Only the state authority
 * spawns a player object on join and sets the authentication state and user id that NetSystem
 * holds for that player. The state authority also removes and despawns the object when the player
 * leaves, while other peers read the synced dictionary. The lookup helpers return -1, null,
 * "Unknown" or false when no runner is running.
 */
using Fusion;
using UnityEngine;

/// <summary>
/// Host-side registry of spawned player objects, synced to all peers for as many players as
/// NetSystem lets join (100).
/// </summary>
public class NetPlayers : SingletonNetwork<NetPlayers>, IPlayerJoined, IPlayerLeft
{
    [SerializeField] private NetworkPrefabRef _playerPrefab;
    [Networked, Capacity(100)]
    public NetworkDictionary<PlayerRef, Player> Players { get; } = new NetworkDictionary<PlayerRef, Player>();

    public void PlayerJoined(PlayerRef player)
    {
        if (HasStateAuthority == false)
            return;

        // The joining player is given input authority over the spawned object, which is set up
        // fully before it is added to the dictionary.
        Player newPlayerEntity = Runner.Spawn(_playerPrefab, Vector3.zero, Quaternion.identity, player).GetComponent<Player>();
        if (NetSystem.Instance != null)
        {
            bool isAuthenticated = NetSystem.Instance.IsPlayerAuthenticated(player);
            string userId = null;
            if (isAuthenticated)
            {
                // Player data is initialized only for an authenticated player with a non-empty
                // user id. Otherwise only the flag is set, and with no NetSystem instance not even
                // the flag.
                NetSystem.Instance.TryGetUserId(player, out userId);
            }

            newPlayerEntity.SetIsAuthenticated(isAuthenticated);

            if (isAuthenticated && !string.IsNullOrEmpty(userId))
            {
                newPlayerEntity.InitializePlayerData(userId);
            }
        }

        Players.Add(player, newPlayerEntity);
    }

    public void PlayerLeft(PlayerRef player)
    {
        if (HasStateAuthority == false)
            return;
        
        if (Players.TryGet(player, out Player playerToRemove))
        {
            // A player with no entry is ignored; a known one is removed from the dictionary before
            // its object is despawned.
            Players.Remove(player);
            Runner.Despawn(playerToRemove.Object);
        }
    }

    public int GetPlayerCount()
    {
        return Players.Count;
    }

    public double GetPlayerPing(PlayerRef player)
    {
        if (Runner == null || !Runner.IsRunning)
            return -1;

        return Runner.GetPlayerRtt(player);
    }

    public Player GetPlayerEntity(PlayerRef player)
    {
        if (Runner == null || !Runner.IsRunning)
            return null;

        if (Players.TryGet(player, out Player playerEntity))
        {
            return playerEntity;
        }
        return null;
    }

    public void UpdatePlayerEntity(PlayerRef player, Player newPlayerEntity)
    {
        if (HasStateAuthority == false)
            return;
        // Only replaces an existing entry and never adds a player who has not joined.
        if (Players.ContainsKey(player))
        {
            Players.Set(player, newPlayerEntity);
        }
    }

    public string GetPlayerUsername()
    {
        if (Runner == null || !Runner.IsRunning)
            return "Unknown";

        PlayerRef localPlayer = Runner.LocalPlayer;
        if (Players.TryGet(localPlayer, out Player playerEntity))
        {
            // Looks up only the local player's entry, so this gives "Unknown" until the host has
            // added that player and the dictionary has reached this peer.
            return playerEntity.PlayerData.Username.ToString();
        }
        return "Unknown";
    }

    public bool IsLocalPlayerAuthenticated()
    {
        if (Runner == null || !Runner.IsRunning)
            return false;

        Player localPlayer = GetPlayerEntity(Runner.LocalPlayer);
        return (localPlayer != null) && localPlayer.PlayerState.IsAuthenticated;
    }

    public Player GetLocalPlayer()
    {
        if (Runner == null || !Runner.IsRunning)
            return null;

        return GetPlayerEntity(Runner.LocalPlayer);
    }
}
