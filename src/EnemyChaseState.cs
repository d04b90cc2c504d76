/*
 * Sprints the enemy straight at the nearest targetable player, handing off to Attack once within
 * AttackRange and to Idle when the target is gone or far away. Update refreshes the target and
 * chooses transitions, and FixedUpdate moves along the target direction. Exit turns sprint off and
 * drops the engagement that Enter and Update set.
 */
using UnityEngine;

public class EnemyChaseState : EnemyStateBase
{
    private Player _targetPlayer;

    public EnemyChaseState(Enemy enemy, Entity entity) : base(enemy, entity) { }

    public override void Enter()
    {
        _targetPlayer = _enemy.FindNearestTargetablePlayer();
        _enemy.SetEngagedPlayer(_targetPlayer);
        _entity.SetSprintEnabled(true);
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
        
        float distance = Vector2.Distance(_enemy.transform.position, _targetPlayer.transform.position);
        
        // Pursuit is abandoned only beyond twice DetectionRange. With DetectionRange 5, a player
        // first spotted within 5 is chased until more than 10 away.
        if (distance > _enemy.DetectionRange * 2f)
        {
            _enemy.StateMachine.TransitionToState(EnemyStateType.Idle);
            return;
        }
        
        if (distance <= _enemy.AttackRange)
        {
            _enemy.StateMachine.TransitionToState(EnemyStateType.Attack);
            return;
        }
    }

    public override void FixedUpdate()
    {
        if (_targetPlayer == null) return;

        // The direction is recomputed every physics step, so the chase follows a moving target in
        // a straight line with no pathing.
        Vector2 directionToTarget = (_targetPlayer.transform.position - _enemy.transform.position).normalized;
        _entity.SetMovementDirection(directionToTarget);
        _entity.SetLookDirection(directionToTarget);
        _entity.Move(directionToTarget);
    }

    public override void Exit()
    {
        _entity.SetSprintEnabled(false);
        _entity.SetMovementDirection(Vector2.zero);
        _enemy.ClearEngagedPlayer();
    }

    public override EnemyStateType GetStateType() => EnemyStateType.Chase;
}
