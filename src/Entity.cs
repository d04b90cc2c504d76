/*
 * Gives one networked character a single hub: it holds the replicated state, stats, constants and
 * equipment as Fusion networked properties and routes movement, combat, stat and equipment calls
 * to helper components. Awake clones the assigned data and attaches the helpers, so they exist
 * before Spawned seeds the networked properties from that data and selects the first weapon. Each
 * network tick advances dash and knockback, and only the state authority spends and regenerates
 * stats. Attacks, damage and pickups reach the state authority through RPCs, which then broadcast
 * the results to every peer.
 */
using Fusion;
using UnityEngine;

public class Entity : NetworkBehaviour
{
    [Header("Entity References")]
    public EntityData EntityData;
    public EntityExpression EntityExpression;
    public Transform WeaponMountPoint;
    public Transform BackFootMountPoint;
    public Transform FrontFootMountPoint;
    public GameObject BodyCollider;
    public NetworkPrefabRef PrefabRef;
    
    [Header("Entity Settings")]
    public Vector2 SpawnPosition;
    public bool DropWeaponOnDeath;
    public float DropWeaponChance = 0.25f;
    
    private Animator _animator;
    private Rigidbody2D _rigidbody2D;
    private EntityMovement _movement;
    private EntityCombat _combat;
    private EntityEquipment _equipment;
    private EntityStats _stats;
    private EntityAnimator _entityAnimator;
    
    /// <summary>
    /// The state is passed by ref so a lambda can change fields on the caller's local copy.
    /// </summary>
    public delegate void StateModifier(ref EntityData.NetworkState state);
    
    [Networked] public EntityData.NetworkState NetworkedState { get; set; }
    [Networked] public EntityData.NetworkStats NetworkedStats { get; set; }
    [Networked] public EntityData.NetworkConstants NetworkedConstants { get; set; }
    [Networked] public EntityData.NetworkEquipment NetworkedEquipment { get; set; }
    [Networked] public TickTimer DeathTimer { get; set; }
    
    /// <summary>
    /// Reading NetworkedState returns a copy of the struct, so setting a field on the property
    /// itself would change nothing. This method copies the state, lets the modifier edit the copy,
    /// and writes the whole struct back.
    /// </summary>
    public void ModifyState(StateModifier modifier)
    {
        var state = NetworkedState;
        modifier(ref state);
        NetworkedState = state;
    }
 
    /// <summary>
    /// Each setter below changes one field through ModifyState and leaves the other fields as they
    /// were.
    /// </summary>
    public void SetMoving(bool value) => ModifyState((ref EntityData.NetworkState s) => s.isMoving = value);
    
    public void SetSprintHeld(bool value) => ModifyState((ref EntityData.NetworkState s) => s.isSprintHeld = value);
    
    public void SetSprintEnabled(bool value) => ModifyState((ref EntityData.NetworkState s) => s.isSprintEnabled = value);
    
    public void SetDashing(bool value) => ModifyState((ref EntityData.NetworkState s) => s.isDashing = value);
    
    public void SetAttacking(bool value) => ModifyState((ref EntityData.NetworkState s) => s.isAttacking = value);
    
    public void SetDying(bool value) => ModifyState((ref EntityData.NetworkState s) => s.isDying = value);
    
    public void SetKnockedBack(bool value) => ModifyState((ref EntityData.NetworkState s) => s.isKnockedBack = value);
    
    public void SetMovementDirection(Vector2 dir) => ModifyState((ref EntityData.NetworkState s) => s.movementDirection = dir);

    public void SetLookDirection(Vector2 dir) => ModifyState((ref EntityData.NetworkState s) => s.lookDirection = dir);

    public void SetHealthCurrent(float value) => _stats.SetHealthCurrent(value);

    private void Awake()
    {
        if (EntityData != null)
        {
            // Cloning means later changes to this entity's data never touch the shared asset or
            // other entities that use it.
            EntityData = Instantiate(EntityData);
        }
        
        _animator = GetComponent<Animator>();
        _rigidbody2D = GetComponent<Rigidbody2D>();
        
        // This runs after the component lookups because the helpers take the animator and
        // rigidbody as arguments.
        InitializeComponents();
    }
    
    private void InitializeComponents()
    {
        // Each helper is added at runtime and given its references straight away, before any tick
        // or Render can call into it.
        _movement = gameObject.AddComponent<EntityMovement>();
        _movement.Initialize(this, _rigidbody2D);
        
        _combat = gameObject.AddComponent<EntityCombat>();
        _combat.Initialize(this, _animator, _rigidbody2D);
        
        _equipment = gameObject.AddComponent<EntityEquipment>();
        _equipment.Initialize(this, WeaponMountPoint);
        
        _stats =  gameObject.AddComponent<EntityStats>();
        _stats.Initialize(this);
        
        _entityAnimator = gameObject.AddComponent<EntityAnimator>();
        _entityAnimator.Initialize(this, _animator, BackFootMountPoint, FrontFootMountPoint);
    }

    public override void Spawned()
    {
        base.Spawned();
        
        // The networked properties start from this instance's cloned data.
        NetworkedStats = EntityData.Stats;
        NetworkedConstants = EntityData.Constants;
        NetworkedEquipment = EntityData.Equipment;
        // Slot 0 is equipped as soon as the entity spawns.
        _equipment.SetWeapon(0);
    }

    public override void FixedUpdateNetwork()
    {
        // Dash and knockback advance on every peer that runs the tick. Stamina changes are limited
        // to the state authority below.
        _movement.UpdateDash();
        _combat.UpdateKnockback();

        // A dying entity neither drains sprint stamina nor regenerates stats.
        if (HasStateAuthority && NetworkedState.isDying == false)
        {
            _stats.ConsumeSprintStamina(Runner.DeltaTime);
            _stats.RegenerateStats(Runner.DeltaTime);
        }
        
        base.FixedUpdateNetwork();
    }

    public override void Render()
    {
        base.Render();
        
        _equipment.UpdateWeapon();
        
        _entityAnimator.UpdateAnimatorParameters();
        
        // The body collider stays active unless the networked state marks it disabled.
        if (BodyCollider != null)
        {
            BodyCollider.SetActive(NetworkedState.colliderDisabled == false);
        }
    }

    public void Move(Vector2 direction)
    {
        _movement.Move(direction);
    }
    
    public void DashToMoveDirection()
    {
        // CanDash is checked first so stamina is not spent on a dash that would be refused.
        if (CanDash() == false) return;
        if (_stats.ConsumeStamina(NetworkedStats.staminaDashConsumption) == false) return;
        
        _movement.DashToMoveDirection();
    }

    public void DashToLookDirection()
    {
        if (CanDash() == false) return;
        if (_stats.ConsumeStamina(NetworkedStats.staminaDashConsumption) == false) return;
        
        _movement.DashToLookDirection();
    }

    /// <summary>
    /// A dash cannot start during another dash or while the entity is knocked back.
    /// </summary>
    private bool CanDash()
    {
        return NetworkedState.isDashing == false && NetworkedState.isKnockedBack == false;
    }

    public void Attack()
    {
        RPC_Attack();
    }

    /// <summary>
    /// Any peer can request an attack. The check and the stamina cost run only on the state
    /// authority, so that one copy decides.
    /// </summary>
    [Rpc(sources: RpcSources.All, targets: RpcTargets.StateAuthority)]
    public void RPC_Attack()
    {
        if (_combat.CanAttack() == false) return;
        if (_stats.ConsumeStamina(NetworkedStats.staminaAttackConsumption) == false) return;
        RPC_OnAttack();
    }

    /// <summary>
    /// The targets include the state authority, so the authority also flags the attack and runs the
    /// attack coroutine with the current weapon, not only the other peers.
    /// </summary>
    [Rpc(sources: RpcSources.StateAuthority, targets: RpcTargets.StateAuthority | RpcTargets.All)]
    private void RPC_OnAttack()
    {
        SetAttacking(true);
        StartCoroutine(_combat.AttackCoroutine(_equipment.CurrentWeapon));
    }

    public void TakeDamage(float damage, bool isCritical, Entity attacker = null)
    {
        RPC_TakeDamage(damage, isCritical, attacker);
    }

    [Rpc(sources: RpcSources.All, targets: RpcTargets.StateAuthority)]
    public void RPC_TakeDamage(float damage, bool isCritical, Entity attacker = null)
    {
        _combat.TakeDamage(damage, isCritical);
        
        // Entities with an Enemy component are also told who hit them. The attacker may be null.
        var enemy = GetComponent<Enemy>();
        if (enemy != null)
        {
            enemy.OnTakeDamage(attacker);
        }
    }

    /// <summary>
    /// The state authority sends this to all peers so each one runs its local reaction to the hit.
    /// </summary>
    [Rpc(sources: RpcSources.StateAuthority, targets: RpcTargets.All)]
    public void RPC_OnDamageReceived(float damage, bool isCritical)
    {
        _combat.OnDamageReceived(damage, isCritical);
    }
    
    [Rpc(sources: RpcSources.StateAuthority, targets: RpcTargets.All)]
    public void RPC_OnDeath()
    {
        _combat.OnDeath();
    }
    
    public void Knockback(Vector2 force)
    {
        _combat.Knockback(force);
    }
    
    public void WeaponPickup()
    {
        _equipment.WeaponPickup();
    }

    /// <summary>
    /// Whatever peer calls this, the pickup itself runs on the state authority.
    /// </summary>
    [Rpc(sources: RpcSources.All, targets: RpcTargets.StateAuthority)]
    public void RPC_WeaponPickup(WeaponOnGround closestWeapon)
    {
        _equipment.ExecuteWeaponPickup(closestWeapon);
    }
}
