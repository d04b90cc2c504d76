/*
 * Runs an enemy's AI only on the peer with state authority. After the network spawn it picks up an
 * EnemyZone from its parent, builds an EnemyStateMachine, equips WeaponID and records the spawn
 * point. Each frame it counts down aggression timers and then calls the state machine's Update;
 * each network tick it checks the leash and patrol zones before calling the state machine's
 * FixedUpdate. Non-aggressive enemies only target players listed in the provoked-player
 * dictionary, which OnTakeDamage fills. The engaged player set through SetEngagedPlayer has its
 * timer refilled and skips the countdown.
 */
using Fusion;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : NetworkBehaviour
{
    [Tooltip("Weapon the enemy uses to attack")] public int WeaponID = 0;
    [Header("AI Configuration")]
    [Tooltip("Range at which the enemy can detect players")] public float DetectionRange = 10f;
    [Tooltip("Range at which the enemy will attack")] public float AttackRange = 2f;
    
    [Header("Aggression Settings")]
    [Tooltip("If true, enemy will attack any player in range. If false, only attacks players who hit them first.")] public bool IsAggressive = true;
    [Tooltip("Time in seconds before the enemy forgets a player who attacked them (only counts down when not actively engaging that player)")] public float AggressionResetTime = 30f;
    
    private Entity _entity;
    private EnemyStateMachine _stateMachine;
    private EnemyZone _enemyZone;
    /// <summary>
    /// Refreshed every tick while the enemy stands inside the patrol zone. GetLastPatrolPosition
    /// treats Vector2.zero as "not yet recorded", so a genuine patrol point at the origin counts as
    /// unset.
    /// </summary>
    private Vector2 _lastPatrolPosition;
    
    // Aggression tracking
    private Dictionary<Player, float> _provokedPlayers = new Dictionary<Player, float>();
    /// <summary>
    /// The provoked timer for this player is refilled on engagement and not counted down while the
    /// player stays engaged.
    /// </summary>
    private Player _currentlyEngagedPlayer;

    // Accessors
    public EnemyStateMachine StateMachine => _stateMachine;
    public EnemyZone Zone => _enemyZone;

    #region Startup

    private void Awake()
    {
        _entity = GetComponent<Entity>();
    }

    public override void Spawned()
    {
        base.Spawned();

        // Find parent zone only after fusion spawning, whilst in play mode, is complete
        if (transform.parent != null) 
            _enemyZone = transform.parent.GetComponent<EnemyZone>();

        if (HasStateAuthority)
        {
            // Only the state-authority peer gets a state machine; on other peers it stays null,
            // which is why Update and FixedUpdateNetwork call it with ?.
            _stateMachine = new EnemyStateMachine(this, _entity);
            
            // Set weapon
            _entity.GetComponent<EntityEquipment>().SetWeapon(WeaponID);
            
            // Set spawn position
            _entity.SpawnPosition = transform.position;
        }
    }
    
    #endregion

    #region Update Loops

    private void Update()
    {
        if (!HasStateAuthority) return;
        
        // While dying, the aggression timers are skipped as well, so provoked players' remaining
        // time freezes until the enemy stops dying.
        if (_entity.NetworkedState.isDying) return;
        
        // Update aggression tracking for provoked players
        UpdateProvokedPlayerTimers();
        
        _stateMachine?.Update();
    }

    public override void FixedUpdateNetwork()
    {
        base.FixedUpdateNetwork();
        
        if (!HasStateAuthority) return;
        
        if (_entity.NetworkedState.isDying) return;

        // Leaving the leash zone forces the Flee state. EnemyResetState ignores repeat calls while
        // already fleeing, so this check can safely fire on every tick the enemy is outside.
        if (_enemyZone != null && !_enemyZone.IsInLeashZone(transform.position)) 
            EnemyResetState();
        
        // This runs after the leash check, so a tick that starts fleeing can still record the
        // position if it lies inside the patrol zone.
        if (_enemyZone != null && _enemyZone.IsInPatrolZone(transform.position))
            _lastPatrolPosition = transform.position;
        
        _stateMachine?.FixedUpdate();
    }

    #endregion

    #region AI Behaviour

    /// <summary>
    /// Ignores aggression rules. It returns the closest active player whose Entity is not dying, or
    /// null when NetPlayers is missing or no player qualifies. A player with no Entity component is
    /// still counted.
    /// </summary>
    public Player FindNearestPlayer()
    {
        if (SingletonNetwork<NetPlayers>.Instance == null) return null;

        Player nearestPlayer = null;
        float nearestDistance = float.MaxValue;

        foreach (PlayerRef playerRef in Runner.ActivePlayers)
        {
            Player player = SingletonNetwork<NetPlayers>.Instance.GetPlayerEntity(playerRef);
            if (player == null) continue;

            Entity playerEntity = player.GetComponent<Entity>();
            if (playerEntity != null && playerEntity.NetworkedState.isDying) continue;

            float distance = Vector2.Distance(transform.position, player.transform.position);
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearestPlayer = player;
            }
        }

        return nearestPlayer;
    }

    /// <summary>
    /// Same nearest-player scan as FindNearestPlayer, but players rejected by ShouldTargetPlayer
    /// are skipped. A non-aggressive enemy therefore only considers players who have hit it and are
    /// still remembered.
    /// </summary>
    public Player FindNearestTargetablePlayer()
    {
        if (SingletonNetwork<NetPlayers>.Instance == null) return null;

        Player nearestPlayer = null;
        float nearestDistance = float.MaxValue;

        foreach (PlayerRef playerRef in Runner.ActivePlayers)
        {
            Player player = SingletonNetwork<NetPlayers>.Instance.GetPlayerEntity(playerRef);
            if (player == null) continue;

            Entity playerEntity = player.GetComponent<Entity>();
            if (playerEntity != null && playerEntity.NetworkedState.isDying) continue;

            // Check if enemy should target this player
            if (!ShouldTargetPlayer(player)) continue;

            float distance = Vector2.Distance(transform.position, player.transform.position);
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearestPlayer = player;
            }
        }

        return nearestPlayer;
    }

    // Called when the enemy takes damage from a player
    public void OnTakeDamage(Entity attacker)
    {
        if (!HasStateAuthority) return;
        
        if (attacker != null)
        {
            Player attackerPlayer = attacker.GetComponent<Player>();
            if (attackerPlayer != null)
            {
                // Assigning rather than adding means repeated hits reset the timer to the full
                // AggressionResetTime instead of stacking it. With 30 s, a second hit at 20 s left
                // sets it back to 30.
                _provokedPlayers[attackerPlayer] = AggressionResetTime;
            }
        }
    }

    // Checks if the enemy should target a specific player
    public bool ShouldTargetPlayer(Player player)
    {
        if (player == null) return false;
        
        // Aggressive enemies accept any non-null player without consulting the dictionary.
        if (IsAggressive) return true;
        
        return _provokedPlayers.ContainsKey(player);
    }

    public void SetEngagedPlayer(Player player)
    {
        _currentlyEngagedPlayer = player;
        
        // Only players who are already provoked get their timer refilled; engaging a player who
        // never hit the enemy does not add them to the dictionary.
        if (player != null && _provokedPlayers.ContainsKey(player))
        {
            _provokedPlayers[player] = AggressionResetTime;
        }
    }
    
    public void ClearEngagedPlayer()
    {
        _currentlyEngagedPlayer = null;
    }
    
    private void UpdateProvokedPlayerTimers()
    {
        if (_provokedPlayers.Count == 0) return;
        
        List<Player> playersToRemove = new List<Player>();
        
        // Loops over a copy of the keys because assigning a value to the dictionary during its own
        // enumeration would invalidate the enumerator.
        foreach (var player in new List<Player>(_provokedPlayers.Keys))
        {
            // The engaged player is skipped before the validity check, so their entry is neither
            // counted down nor removed while engaged.
            if (player == _currentlyEngagedPlayer) continue;
            
            if (player == null || player.Object == null || !player.Object.IsValid)
            {
                playersToRemove.Add(player);
                continue;
            }
            
            // Example: with AggressionResetTime 30 and 60 frames per second, each frame subtracts
            // about 0.0167. The entry is removed after roughly 30 s of not being engaged.
            float newTime = _provokedPlayers[player] - Time.deltaTime;
            if (newTime <= 0)
            {
                playersToRemove.Add(player);
            }
            else
            {
                _provokedPlayers[player] = newTime;
            }
        }
        
        // Removal happens after the loop so the dictionary is not changed while the key list is
        // being processed.
        foreach (Player player in playersToRemove)
        {
            _provokedPlayers.Remove(player);
        }
    }

    public Vector2 GetLastPatrolPosition()
    {
        // Fallback order: the last recorded patrol position, then the zone's patrol centre, then
        // the entity's spawn position.
        if (_lastPatrolPosition != Vector2.zero) 
            return _lastPatrolPosition;

        if (_enemyZone != null) 
            return _enemyZone.GetPatrolZoneCenter();

        return _entity.SpawnPosition;
    }

    #endregion
    
    private void EnemyResetState()
    {
        // Flee is requested only when the state machine exists and is not already fleeing, so
        // repeated calls do not re-enter the state.
        if (!HasStateAuthority) return;
        
        if (_stateMachine != null && _stateMachine.GetCurrentStateType() != EnemyStateType.Flee)
        {
            _stateMachine.TransitionToState(EnemyStateType.Flee);
        }
    }
}
