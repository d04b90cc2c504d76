// Stand-ins for Unity's 2D colliders: a box or a circle around the object's position that can be a
// trigger.
namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        /// <summary>
        /// The Rigidbody2D on this object or the nearest parent.
        /// </summary>
        internal Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>
        /// Unity adds a collider's offset and scales it with the transform; here the centre is
        /// always the object's position, and size and radius are never scaled or rotated.
        /// </summary>
        internal Vector2 Center => transform.position;

        internal abstract Vector2 HalfExtents { get; }

        internal abstract bool OverlapsCircle(Vector2 center, float radius);

        internal abstract bool Overlaps(Collider2D other);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Vector2 HalfExtents => size * 0.5f;

        internal override bool OverlapsCircle(Vector2 center, float radius)
        {
            Vector2 c = Center;
            Vector2 h = HalfExtents;
            var closest = new Vector2(Mathf.Clamp(center.x, c.x - h.x, c.x + h.x), Mathf.Clamp(center.y, c.y - h.y, c.y + h.y));
            return (closest - center).sqrMagnitude <= radius * radius;
        }

        internal override bool Overlaps(Collider2D other)
        {
            if (other is CircleCollider2D circle)
                return OverlapsCircle(circle.Center, circle.radius);
            Vector2 d = Center - other.Center;
            Vector2 h = HalfExtents + other.HalfExtents;
            return Mathf.Abs(d.x) <= h.x && Mathf.Abs(d.y) <= h.y;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 HalfExtents => new Vector2(radius, radius);

        internal override bool OverlapsCircle(Vector2 center, float r) => (Center - center).sqrMagnitude <= (radius + r) * (radius + r);

        internal override bool Overlaps(Collider2D other) => other.OverlapsCircle(Center, radius);
    }
}
