/*
 * Runs combat for one Entity: attack gating and execution, damage, death with a timed respawn, and
 * knockback. The network-facing steps go through the Entity's RPC_Attack, RPC_OnDamageReceived and
 * RPC_OnDeath, while OnDamageReceived and OnDeath only play animations and popups locally.
 * Knockback writes its duration and velocity into the networked state, and UpdateKnockback must be
 * called each tick to apply the velocity and end it. Initialize has to run before any other
 * member, because every member reads the cached Entity.
 */
using UnityEngine;
using System.Collections;
using Fusion;

public class EntityCombat : MonoBehaviour
{
    private Entity _entity;
    private Animator _animator;
    private Rigidbody2D _rigidbody2D;

    public void Initialize(Entity entity, Animator animator, Rigidbody2D rigidbody2D)
    {
        _entity = entity;
        _animator = animator;
        _rigidbody2D = rigidbody2D;
    }

    public void Attack()
    {
        _entity.RPC_Attack();
    }

    /// <summary>
    /// An attack needs a non-zero look direction, because the weapon swings along it; one already
    /// in progress, a knockback or dying also blocks it.
    /// </summary>
    public bool CanAttack()
    {
        if (_entity.NetworkedState.isDying) return false;

        if (_entity.NetworkedState.isAttacking) return false;

        if (_entity.NetworkedState.lookDirection == Vector2.zero) return false; // No direction

        if (_entity.NetworkedState.isKnockedBack) return false;

        return true;
    }

    /// <summary>
    /// The attacking flag is cleared once the weapon's coroutine finishes. If no weapon is given it
    /// is cleared at once, so an attack never stays locked on.
    /// </summary>
    public IEnumerator AttackCoroutine(Weapon weapon)
    {
        if (weapon != null)
            yield return weapon.AttackCoroutine(_entity.NetworkedState.lookDirection);

        _entity.SetAttacking(false);
    }

    public void TakeDamage(float damage, bool isCritical)
    {
        if (_entity.NetworkedState.isDying) return;

        // Health is floored at zero before being stored. Example: 5 health and 12 damage gives 0,
        // and the check below then calls Die.
        float newHealth = Mathf.Max(0, _entity.NetworkedStats.healthCurrent - damage);
        _entity.SetHealthCurrent(newHealth);

        Debug.Log($"{_entity.gameObject.name} took {damage} damage. Health: {_entity.NetworkedStats.healthCurrent}/{_entity.NetworkedStats.healthMax}");

        // Trigger RPC to visualise damage
        _entity.RPC_OnDamageReceived(damage, isCritical);

        if (_entity.NetworkedStats.healthCurrent <= 0)
            Die();
    }

    public void OnDamageReceived(float damage, bool isCritical)
    {
        // Play hurt animation
        if (_animator != null)
            _animator.SetTrigger("Hurt");

        // Show floating damage text
        SingletonNetwork<Spawner>.Instance.DamagePopup(_entity.transform.position, damage, isCritical);
    }

    private void Die()
    {
        // Guards against dying twice if another hit lands while isDying is already set.
        if (_entity.NetworkedState.isDying) return;

        _entity.ModifyState((ref EntityData.NetworkState s) =>
        {
            s.isDying = true;
            s.isMoving = false;
        });

        // Set death timer
        _entity.DeathTimer = TickTimer.CreateFromSeconds(_entity.Runner, _entity.NetworkedConstants.deathTime);

        Debug.Log($"{_entity.gameObject.name} has died!");
        
        // Drop weapon if enabled
        if (_entity.DropWeaponOnDeath && UnityEngine.Random.value < _entity.DropWeaponChance)
        {
            SingletonNetwork<Spawner>.Instance.SpawnWeaponOnGround(
                _entity.NetworkedEquipment.weaponID,
                _entity.transform.position
            );
        }
        
        // Started on the Entity, so the coroutine runs on the entity's own GameObject rather than
        // on this component.
        _entity.StartCoroutine(DieCoroutine());

        // Trigger RPC for all clients to play death animation
        _entity.RPC_OnDeath();
    }
    
    private IEnumerator DieCoroutine()
    {
        yield return new WaitForSeconds(_entity.NetworkedConstants.deathTime);

        // Respawn entity
        if (SingletonNetwork<Spawner>.Instance != null)
        {
            SingletonNetwork<Spawner>.Instance.RespawnEntity(_entity);
        }
    }

    public void OnDeath()
    {
        // Play death animation
        if (_animator != null)
            _animator.SetTrigger("Die");
    }

    public void Knockback(Vector2 force)
    {
        // Only the state-authority peer writes knockback state; calls on other peers do nothing.
        if (!_entity.HasStateAuthority) return;

        if (_rigidbody2D == null) return;
        
        // Set knockback duration
        int knockbackDurationTicks = Mathf.RoundToInt(Mathf.Clamp(force.magnitude * 0.05f, 0f, 1f) / _entity.Runner.DeltaTime);
        int knockbackEndTick = (int)_entity.Runner.Tick + knockbackDurationTicks;
        
        // Set knockback state
        _entity.ModifyState((ref EntityData.NetworkState s) => {
            s.isKnockedBack = true;
            s.knockbackVelocity = force;
            s.knockbackEndTick = knockbackEndTick;
        });
    }

    public void UpdateKnockback()
    {
        if (!_entity.NetworkedState.isKnockedBack) return;

        // Once the end tick is reached, knockback is cleared instead of applying velocity.
        if (_entity.Runner.Tick >= _entity.NetworkedState.knockbackEndTick)
        {
            EndKnockback();
            return;
        }

        int ticksRemaining = _entity.NetworkedState.knockbackEndTick - (int)_entity.Runner.Tick;
        // totalTicks works out to ticksRemaining, so t below is 1 whenever it is computed and the
        // full knockbackVelocity is applied until the end tick.
        int totalTicks = _entity.NetworkedState.knockbackEndTick - (_entity.NetworkedState.knockbackEndTick - ticksRemaining);
        
        if (totalTicks > 0)
        {
            float t = (float)ticksRemaining / totalTicks;
            _rigidbody2D.linearVelocity = _entity.NetworkedState.knockbackVelocity * t;
        }
    }

    private void EndKnockback()
    {
        // Only the authority clears the networked flags; every peer still zeroes its local
        // Rigidbody2D velocity.
        if (_entity.HasStateAuthority)
        {
            _entity.ModifyState((ref EntityData.NetworkState s) =>
            {
                s.isKnockedBack = false;
                s.knockbackEndTick = 0;
                s.knockbackVelocity = Vector2.zero;
            });
        }

        _rigidbody2D.linearVelocity = Vector2.zero;
    }
}
