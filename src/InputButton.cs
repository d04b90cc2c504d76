/// <summary>
/// Each value's number picks its bit in NetworkButtons, so Sprint is bit 0 and WeaponPickup is bit
/// 5.
/// </summary>
public enum InputButton
{
    Sprint,
    SprintToggle,
    DashToMoveDirection,
    DashToLookDirection,
    Attack,
    WeaponPickup
}
