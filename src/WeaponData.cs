/*
 * Asset holding a weapon's combat tuning plus entity stats.
 */
using Fusion;
using UnityEngine;

[CreateAssetMenu(fileName = "WeaponData", menuName = "Scriptable Objects/WeaponData")]
public class WeaponData : ScriptableObject
{
    [Header("Weapon Stats")]
    public WeaponStats stats;

    [Header("Entity Stats")]
    public EntityData.NetworkStats entityStats;

    [System.Serializable]
    public struct WeaponStats
    {
        public Vector2 DamageRange;
        /// <summary>
        /// Compared against Random.value, so 0 never crits and 1 always does.
        /// </summary>
        public float CritChance;
        public float CritMultiplier;
        /// <summary>
        /// The swing lasts 1 / AttackSpeed seconds, so this must not be zero.
        /// </summary>
        public float AttackSpeed;
        public float AttackCooldown;
        public float KnockbackForce;
    }
}
