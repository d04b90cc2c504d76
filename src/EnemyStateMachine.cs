using System.Collections.Generic;

/// <summary>
/// Holds one instance of each enemy state and runs the current one; it starts in Idle.
/// </summary>
public class EnemyStateMachine
{
    private readonly Dictionary<EnemyStateType, EnemyStateBase> _states;
    private EnemyStateBase _currentState;

    public EnemyStateMachine(Enemy enemy, Entity entity)
    {
        _states = new Dictionary<EnemyStateType, EnemyStateBase>
        {
            { EnemyStateType.Idle, new EnemyIdleState(enemy, entity) },
            { EnemyStateType.Patrol, new EnemyPatrolState(enemy, entity) },
            { EnemyStateType.Chase, new EnemyChaseState(enemy, entity) },
            { EnemyStateType.Attack, new EnemyAttackState(enemy, entity) },
            { EnemyStateType.Flee, new EnemyFleeState(enemy, entity) }
        };
        _currentState = _states[EnemyStateType.Idle];
        _currentState.Enter();
    }

    /// <summary>
    /// The current state exits before the new one enters.
    /// </summary>
    public void TransitionToState(EnemyStateType stateType)
    {
        _currentState.Exit();
        _currentState = _states[stateType];
        _currentState.Enter();
    }

    public void Update()
    {
        _currentState.Update();
    }

    public void FixedUpdate()
    {
        _currentState.FixedUpdate();
    }

    public EnemyStateType GetCurrentStateType()
    {
        return _currentState.GetStateType();
    }
}
