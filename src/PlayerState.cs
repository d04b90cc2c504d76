/*
 * Two replicated flags per player: IsAuthenticated and IsPVP.
 */
using Fusion;

public struct PlayerState : INetworkStruct
{
    public NetworkBool IsAuthenticated;
    public NetworkBool IsPVP;
}
