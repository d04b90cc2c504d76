/*
 * Walks the enemy toward a single chosen point for a random 3 to 6 seconds. It returns to Idle on
 * arrival within 0.5 units or when time runs out, and switches to Chase whenever a targetable
 * player is within DetectionRange. Since Idle leads back here, the enemy alternates between short
 * walks and pauses.
 */
using UnityEngine;

public class EnemyPatrolState : EnemyStateBase
{
    private Vector2 _patrolTarget;
    private float _patrolTimer;
    private float _patrolDuration;
    private const float PATROL_RADIUS = 10f;
    private const float ARRIVAL_THRESHOLD = 0.5f;

    public EnemyPatrolState(Enemy enemy, Entity entity) : base(enemy, entity) { }

    public override void Enter()
    {
        // The point is chosen once per entry, so each patrol leg heads for one fixed target.
        SetNewPatrolTarget();
        _patrolDuration = Random.Range(3f, 6f);
        _patrolTimer = 0f;
    }

    public override void Update()
    {
        _patrolTimer += Time.deltaTime;


        Player nearestPlayer = _enemy.FindNearestTargetablePlayer();
        if (nearestPlayer != null && Vector2.Distance(_enemy.transform.position, nearestPlayer.transform.position) <= _enemy.DetectionRange)
        {
            _enemy.StateMachine.TransitionToState(EnemyStateType.Chase);
            return;
        }

        // Check if reached patrol target or timer expired
        if (Vector2.Distance(_enemy.transform.position, _patrolTarget) <= ARRIVAL_THRESHOLD || _patrolTimer >= _patrolDuration)
        {
            _enemy.StateMachine.TransitionToState(EnemyStateType.Idle);
        }
    }

    public override void FixedUpdate()
    {
        // Vector2.normalized yields a zero vector when the enemy sits exactly on the target, so it
        // simply stops moving. The arrival check usually ends the state before that.
        Vector2 directionToTarget = (_patrolTarget - (Vector2)_enemy.transform.position).normalized;
        _entity.SetMovementDirection(directionToTarget);
        _entity.SetLookDirection(directionToTarget);
        _entity.Move(directionToTarget);
    }

    public override void Exit()
    {
        _entity.SetMovementDirection(Vector2.zero);
    }

    private void SetNewPatrolTarget()
    {
        if (_enemy.Zone != null)
        {
            _patrolTarget = _enemy.Zone.GetRandomPatrolPoint();
        }
        else
        {
            // Without a zone, the target lies within 10 units of the current position. For
            // example, a unit-circle sample of (0.3, -0.4) becomes an offset of (3, -4), five
            // units away, so repeated legs can wander progressively.
            Vector2 randomPoint = Random.insideUnitCircle * PATROL_RADIUS;
            _patrolTarget = (Vector2)_enemy.transform.position + randomPoint;
        }
    }

    public override EnemyStateType GetStateType() => EnemyStateType.Patrol;
}
