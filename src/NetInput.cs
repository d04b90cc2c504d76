using Fusion;
using UnityEngine;

/// <summary>
/// One tick of a player's input; LookDirection holds the aimed world point.
/// </summary>
public struct NetInput : INetworkInput
{
    public Vector2 MoveDirection;
    public Vector2 LookDirection;
    public NetworkButtons Buttons;
}
