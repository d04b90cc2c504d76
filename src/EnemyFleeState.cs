/*
 * Sends the enemy sprinting to its last patrol position with health and stamina regeneration
 * multiplied by ten, then waits there until both are full before it resumes patrolling. Enter
 * saves the original rates and Exit writes them back, so the boost ends on any transition out.
 * Update detects arrival and picks transitions, and FixedUpdate steers only until arrival.
 */
using UnityEngine;

public class EnemyFleeState : EnemyStateBase
{
    private Vector2 _fleeTarget;
    /// <summary>
    /// Exit restores these saved values instead of dividing by REGEN_MULTIPLIER. That means the
    /// stats return to exactly what they were on entry.
    /// </summary>
    private float _originalHealthRegen;
    private float _originalStaminaRegen;
    private bool _hasReachedTarget;
    private const float ARRIVAL_THRESHOLD = 0.5f;
    private const float REGEN_MULTIPLIER = 10f;

    public EnemyFleeState(Enemy enemy, Entity entity) : base(enemy, entity) { }

    public override void Enter()
    {
        var stats = _entity.NetworkedStats;
        _originalHealthRegen = stats.healthRegeneration;
        _originalStaminaRegen = stats.staminaRegeneration;

        stats.healthRegeneration *= REGEN_MULTIPLIER;
        stats.staminaRegeneration *= REGEN_MULTIPLIER;
        _entity.NetworkedStats = stats;

        _fleeTarget = _enemy.GetLastPatrolPosition();
        _hasReachedTarget = false;
        _entity.SetSprintEnabled(true);
        _entity.SetMoving(true);
    }

    public override void Update()
    {
        // The flag makes the arrival steps run once. After arrival, movement stays stopped even if
        // the enemy is later pushed beyond 0.5 units from the target.
        if (Vector2.Distance(_enemy.transform.position, _fleeTarget) <= ARRIVAL_THRESHOLD && !_hasReachedTarget)
        {
            _hasReachedTarget = true;
            _entity.SetSprintEnabled(false);
            _entity.SetMoving(false);
            _entity.SetMovementDirection(Vector2.zero);
        }

        var targetPlayer = _enemy.FindNearestTargetablePlayer();
        // A nearby player is acted on only after arrival; while the enemy is still fleeing,
        // players are ignored.
        if (_hasReachedTarget && targetPlayer != null && Vector2.Distance(_enemy.transform.position, targetPlayer.transform.position) <= _enemy.DetectionRange)
        {
            _enemy.StateMachine.TransitionToState(EnemyStateType.Chase);
            return;
        }

        if (_hasReachedTarget)
        {
            var stats = _entity.NetworkedStats;
            bool isHealthFull = stats.healthCurrent >= stats.healthMax;
            bool isStaminaFull = stats.staminaCurrent >= stats.staminaMax;

            // Both pools must be full. For example, with health at its maximum but stamina below,
            // the enemy keeps waiting at the flee point.
            if (isHealthFull && isStaminaFull)
            {
                _enemy.StateMachine.TransitionToState(EnemyStateType.Patrol);
                return;
            }
        }
    }
    public override void FixedUpdate()
    {
        // Once arrived, no movement input is issued, so the enemy stays put while it regenerates.
        if (_hasReachedTarget) return;

        var directionToTarget = (_fleeTarget - (Vector2)_enemy.transform.position).normalized;
        _entity.SetMovementDirection(directionToTarget);
        _entity.SetLookDirection(directionToTarget);
        _entity.Move(directionToTarget);
    }

    public override void Exit()
    {
        var stats = _entity.NetworkedStats;
        stats.healthRegeneration = _originalHealthRegen;
        stats.staminaRegeneration = _originalStaminaRegen;

        _entity.NetworkedStats = stats;

        _entity.SetSprintEnabled(false);
        _entity.SetMovementDirection(Vector2.zero);
    }

    public override EnemyStateType GetStateType() => EnemyStateType.Flee;
}
