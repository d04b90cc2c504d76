/*
 * Keeps the enemy engaged with the nearest targetable player, starting an attack whenever none is
 * running and holding a spacing band around AttackRange. Update picks the target again each frame
 * and decides transitions: Idle when no target remains, Chase when the target is beyond 1.2 times
 * AttackRange. FixedUpdate steers using the target that Update last stored.
 */
using UnityEngine;

public class EnemyAttackState : EnemyStateBase
{
    private Player _targetPlayer;

    public EnemyAttackState(Enemy enemy, Entity entity) : base(enemy, entity) { }

    public override void Enter()
    {
        _targetPlayer = _enemy.FindNearestTargetablePlayer();
        _enemy.SetEngagedPlayer(_targetPlayer);
        _entity.SetMovementDirection(Vector2.zero);
    }

    public override void Update()
    {
        _targetPlayer = _enemy.FindNearestTargetablePlayer();
        if (_targetPlayer == null)
        {
            _enemy.StateMachine.TransitionToState(EnemyStateType.Idle);
            return;
        }

        _enemy.SetEngagedPlayer(_targetPlayer);
        
        // The 1.2 factor adds slack so small drift does not flip states. With AttackRange 2, Chase
        // hands off to Attack at 2 or less, and Attack only returns to Chase beyond 2.4.
        if (Vector2.Distance(_enemy.transform.position, _targetPlayer.transform.position) > _enemy.AttackRange * 1.2f)
        {
            _enemy.StateMachine.TransitionToState(EnemyStateType.Chase);
            return;
        }

        // A new attack starts only after the networked flag shows the previous one has ended, and
        // the enemy is turned to face the target first.
        if (!_entity.NetworkedState.isAttacking)
        {
            Vector2 directionToTarget = (_targetPlayer.transform.position - _enemy.transform.position).normalized;
            _entity.SetLookDirection(directionToTarget);
            _entity.Attack();
        }
    }

    public override void FixedUpdate()
    {
        if (_targetPlayer == null) return;

        Vector2 directionToTarget = (_targetPlayer.transform.position - _enemy.transform.position).normalized;
        _entity.SetLookDirection(directionToTarget);

        float distance = Vector2.Distance(_enemy.transform.position, _targetPlayer.transform.position);
        
        // With AttackRange 2, the enemy backs off at 0.3 scale when closer than 1.4 and closes in
        // at 0.5 scale when farther than 1.8. Between those distances it holds position.
        if (distance < _enemy.AttackRange * 0.7f)
        {
            Vector2 retreatDirection = -directionToTarget;
            _entity.Move(retreatDirection * 0.3f);
        }
        else if (distance > _enemy.AttackRange * 0.9f)
        {
            _entity.Move(directionToTarget * 0.5f);
        }
    }

    public override void Exit()
    {
        _entity.SetMovementDirection(Vector2.zero);
        _enemy.ClearEngagedPlayer();
    }

    public override EnemyStateType GetStateType() => EnemyStateType.Attack;
}
