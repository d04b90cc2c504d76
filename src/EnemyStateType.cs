/// <summary>
/// Keys that EnemyStateMachine uses to find each of its five state instances.
/// </summary>
public enum EnemyStateType
{
    Idle,
    Patrol,
    Chase,
    Attack,
    Flee
}
