/*
 * Replicated per-player data holding a username of at most 32 characters.
 */
using Fusion;

public struct PlayerData : INetworkStruct
{
    public NetworkString<_32> Username;
}
