/*
 * Edits the entity's networked stats struct by copying it, changing fields and assigning it back.
 * SetHealthCurrent and SetStaminaCurrent clamp values between zero and the matching maximum.
 * ConsumeStamina deducts nothing unless the full amount is available. ConsumeSprintStamina and
 * RegenerateStats are meant to be called each frame with its deltaTime.
 */
using UnityEngine;

public class EntityStats : MonoBehaviour
{
    private Entity _entity;

    public void Initialize(Entity entity)
    {
        _entity = entity;
    }

    #region Individual Stats

    public void SetHealthCurrent(float value)
    {
        if (_entity == null) return;
        
        var stats = _entity.NetworkedStats;
        // Example: with healthMax 100, a value of 120 stores 100 and a value of -5 stores 0.
        stats.healthCurrent = Mathf.Clamp(value, 0, stats.healthMax);
        _entity.NetworkedStats = stats;
    }

    public void SetStaminaCurrent(float value)
    {
        var stats = _entity.NetworkedStats;
        stats.staminaCurrent = Mathf.Clamp(value, 0, stats.staminaMax);
        _entity.NetworkedStats = stats;
    }

    // Returns true if stamina was successfully consumed
    public bool ConsumeStamina(float amount)
    {
        if (_entity == null) return false;
        // All or nothing: with 3 stamina and a cost of 5 it returns false and stamina stays at 3.
        if (_entity.NetworkedStats.staminaCurrent < amount) return false;
        
        var stats = _entity.NetworkedStats;
        stats.staminaCurrent = Mathf.Max(0, stats.staminaCurrent - amount);
        _entity.NetworkedStats = stats;
        
        return true;
    }

    #endregion

    #region Per Frame Stat Updates

    public void ConsumeSprintStamina(float deltaTime)
    {
        var state = _entity.NetworkedState;

        // Check if sprint is disabled
        if (!state.isSprintHeld)
        {
            // Releasing the sprint key turns sprint off here; this method never turns it back on.
            _entity.SetSprintEnabled(false);
            return;
        }

        // Only consume stamina while sprinting and moving
        if (!state.isSprintEnabled || !state.isMoving) return;

        var stats = _entity.NetworkedStats;
        // Drain scales with frame time. Example: 20 per second over 0.1 s removes 2, floored at
        // zero, which then disables sprint.
        stats.staminaCurrent = Mathf.Max(0, stats.staminaCurrent - stats.staminaSprintConsumption * deltaTime);
        _entity.NetworkedStats = stats;
        
        if (stats.staminaCurrent <= 0)
        {
            _entity.SetSprintEnabled(false);
        }
    }

    public void RegenerateStats(float deltaTime)
    {
        var stats = _entity.NetworkedStats;
        var state = _entity.NetworkedState;
        // Tracks whether anything regenerated, so the stats are written back only when a value
        // actually changed.
        bool anyStatChanged = false;

        // Regenerate health
        if (CanRegenerateHealth(stats))
        {
            stats.healthCurrent = Mathf.Min(
                stats.healthCurrent + (stats.healthRegeneration * deltaTime),
                stats.healthMax
            );
            anyStatChanged = true;
        }

        // Regenerate stamina
        if (CanRegenerateStamina(state, stats))
        {
            stats.staminaCurrent = Mathf.Min(
                stats.staminaCurrent + (stats.staminaRegeneration * deltaTime),
                stats.staminaMax
            );
            anyStatChanged = true;
        }

        // Update Stats
        if (anyStatChanged)
        {
            _entity.NetworkedStats = stats;
        }
    }

    private bool CanRegenerateHealth(EntityData.NetworkStats stats)
    {
        return stats.healthCurrent < stats.healthMax && stats.healthRegeneration > 0;
    }

    private bool CanRegenerateStamina(EntityData.NetworkState state, EntityData.NetworkStats stats)
    {
        // Stamina does not regenerate while sprint is enabled, during a dash, or during an attack,
        // even if it is below the maximum.
        if (state.isSprintEnabled || state.isDashing || state.isAttacking)
        {
            return false; // Can't regen stamina while sprinting, dashing, or attacking
        }
        
        return stats.staminaCurrent < stats.staminaMax && stats.staminaRegeneration > 0;
    }

    #endregion
}
