/// <summary>
/// Base of the enemy AI states; a state overrides only the steps it needs.
/// </summary>
public abstract class EnemyStateBase
{
    protected readonly Enemy _enemy;
    protected readonly Entity _entity;

    protected EnemyStateBase(Enemy enemy, Entity entity)
    {
        _enemy = enemy;
        _entity = entity;
    }

    public virtual void Enter() { }

    public virtual void Update() { }

    public virtual void FixedUpdate() { }

    public virtual void Exit() { }

    public abstract EnemyStateType GetStateType();
}
