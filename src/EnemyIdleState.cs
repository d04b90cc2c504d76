/*
 * Holds the enemy still for a random 1 to 3 seconds and then switches to Patrol, unless a
 * targetable player comes within DetectionRange first, which starts a Chase. FixedUpdate turns the
 * enemy to face such a player during the wait.
 */
using UnityEngine;

public class EnemyIdleState : EnemyStateBase
{
    private float _idleTimer;
    private float _idleDuration;

    public EnemyIdleState(Enemy enemy, Entity entity) : base(enemy, entity) { }

    public override void Enter()
    {
        // A fresh duration is drawn on every entry, so successive pauses vary in length.
        _idleDuration = Random.Range(1f, 3f);
        _idleTimer = 0f;
        _entity.SetMoving(false);
        _entity.SetMovementDirection(Vector2.zero);
    }

    public override void Update()
    {
        _idleTimer += Time.deltaTime;

        Player nearestPlayer = _enemy.FindNearestTargetablePlayer();
        if (nearestPlayer != null && Vector2.Distance(_enemy.transform.position, nearestPlayer.transform.position) <= _enemy.DetectionRange)
        {
            _enemy.StateMachine.TransitionToState(EnemyStateType.Chase);
            return;
        }

        if (_idleTimer >= _idleDuration)
        {
            _enemy.StateMachine.TransitionToState(EnemyStateType.Patrol);
        }
    }

    public override void FixedUpdate()
    {
        Player nearestPlayer = _enemy.FindNearestTargetablePlayer();
        // This repeats the detection test from Update because the facing step runs on the physics
        // tick, separately from the transition check.
        if (nearestPlayer != null && Vector2.Distance(_enemy.transform.position, nearestPlayer.transform.position) <= _enemy.DetectionRange)
        {
            Vector2 directionToPlayer = (nearestPlayer.transform.position - _enemy.transform.position).normalized;
            _entity.SetLookDirection(directionToPlayer);
        }
    }

    public override EnemyStateType GetStateType() => EnemyStateType.Idle;
}
