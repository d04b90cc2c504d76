using UnityEngine;

/// <summary>
/// The area a group of enemies lives in: they sit under this object, patrol a rectangle around it
/// and are pulled back once they leave the wider leash area.
/// </summary>
public class EnemyZone : MonoBehaviour
{
    [Header("Zone Settings")]
    [SerializeField] private Vector2 _patrolZoneSize = new Vector2(10f, 10f);
    [Tooltip("How far beyond the patrol area an enemy may follow a player")]
    [SerializeField] private float _leashDistance = 8f;

    public bool IsInPatrolZone(Vector2 position)
    {
        return IsInside(position, _patrolZoneSize * 0.5f);
    }

    public bool IsInLeashZone(Vector2 position)
    {
        return IsInside(position, _patrolZoneSize * 0.5f + new Vector2(_leashDistance, _leashDistance));
    }

    public Vector2 GetPatrolZoneCenter()
    {
        return transform.position;
    }

    public Vector2 GetRandomPatrolPoint()
    {
        Vector2 halfSize = _patrolZoneSize * 0.5f;
        return GetPatrolZoneCenter() + new Vector2(Random.Range(-halfSize.x, halfSize.x), Random.Range(-halfSize.y, halfSize.y));
    }

    private bool IsInside(Vector2 position, Vector2 halfSize)
    {
        Vector2 offset = position - GetPatrolZoneCenter();
        return Mathf.Abs(offset.x) <= halfSize.x && Mathf.Abs(offset.y) <= halfSize.y;
    }
}
