using System.Runtime.InteropServices;
using Fusion;
using UnityEngine;

[CreateAssetMenu(fileName = "EntityData", menuName = "Scriptable Objects/EntityData")]
public class EntityData : ScriptableObject
{
    public NetworkState State;
    public NetworkStats Stats;
    public NetworkConstants Constants;
    public NetworkEquipment Equipment;

    /// <summary>
    /// Explicit offsets fix the replicated layout; bools take four-byte slots, so adding a field
    /// means choosing a free offset that does not overlap.
    /// </summary>
    [System.Serializable, StructLayout(LayoutKind.Explicit)]
    public struct NetworkState : INetworkStruct
    {
        // Movement State
        [FieldOffset(0)] public bool isMoving;
        [FieldOffset(4)] public bool isSprintHeld;
        [FieldOffset(8)] public bool isSprintEnabled;
        [FieldOffset(12)] public bool isDashing;
        [FieldOffset(16)] public bool isAttacking;
        [FieldOffset(20)] public bool isDying;
        [FieldOffset(24)] public bool isKnockedBack;
        /// <summary>
        /// Vector2 spans eight bytes, which is why the offsets after it jump by eight.
        /// </summary>
        [FieldOffset(28)] public Vector2 movementDirection;
        [FieldOffset(36)] public Vector2 lookDirection;

        // Dash Movement
        [FieldOffset(44)] public int dashEndTick;
        [FieldOffset(48)] public Vector2 dashDirection;

        // Knockback Movement
        [FieldOffset(56)] public int knockbackEndTick;
        [FieldOffset(60)] public Vector2 knockbackVelocity;
        
        // Additional states
        [FieldOffset(68)] public bool colliderDisabled;
    }

    /// <summary>
    /// The whole struct is replaced when a weapon is equipped, since weapon data carries a full set
    /// of these stats.
    /// </summary>
    [System.Serializable, StructLayout(LayoutKind.Explicit)]
    public struct NetworkStats : INetworkStruct
    {
        [FieldOffset(0)] public float movementSpeed;        // Base movement speed
        [FieldOffset(4)] public float sprintMultiplier;     // Multiplier for sprinting

        [FieldOffset(8)] public float dashSpeed;            // Speed multiplier during dash
        [FieldOffset(12)] public float dashDuration;        // Duration of dash in seconds

        [FieldOffset(16)] public float healthMax;           // Maximum health
        [FieldOffset(20)] public float healthCurrent;       // Current health
        [FieldOffset(24)] public float healthRegeneration;  // Health regeneration per second

        [FieldOffset(28)] public float staminaMax;          // Maximum stamina
        [FieldOffset(32)] public float staminaCurrent;      // Current stamina
        [FieldOffset(36)] public float staminaRegeneration; // Stamina regeneration per second
        [FieldOffset(40)] public float staminaAttackConsumption; // Stamina cost per attack
        [FieldOffset(44)] public float staminaSprintConsumption; // Stamina cost per second while sprinting
        [FieldOffset(48)] public float staminaDashConsumption; // Stamina cost per dash
    }

    [System.Serializable, StructLayout(LayoutKind.Explicit)]
    public struct NetworkConstants : INetworkStruct
    {
        [FieldOffset(0)] public float deathTime;            // Time before despawn when dead
        [FieldOffset(4)] public float pickupRange;          // Range to pick up weapons
    }

    /// <summary>
    /// weaponID is watched by EntityEquipment, which rebuilds the mounted weapon when it changes.
    /// </summary>
    [System.Serializable, StructLayout(LayoutKind.Explicit)]
    public struct NetworkEquipment : INetworkStruct
    {
        [FieldOffset(0)] public int weaponID;               // ID of equipped weapon
    }
}
