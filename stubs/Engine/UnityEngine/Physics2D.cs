// Stand-in for Unity's UnityEngine.Physics2D, kept plain: bodies move by their velocity, and two
// enabled colliders on active objects that start to overlap send OnTriggerEnter2D when one is a
// trigger and one has a Rigidbody2D, never two of the same Rigidbody2D.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            var hits = new List<Collider2D>();
            foreach (Collider2D collider in Colliders())
            {
                if (collider.OverlapsCircle(point, radius))
                    hits.Add(collider);
            }
            return hits.ToArray();
        }

        private static List<Collider2D> Colliders() => new List<Collider2D>(Object.FindObjectsByType<Collider2D>(FindObjectsSortMode.None)).FindAll(c => c.enabled);

        /// <summary>
        /// One physics step: moves every body, then sends the triggers of new overlaps.
        /// </summary>
        internal static void Simulate(float step)
        {
            foreach (Rigidbody2D body in Object.FindObjectsByType<Rigidbody2D>(FindObjectsSortMode.None))
            {
                // No gravity is applied here, unlike Unity, which pulls dynamic bodies by
                // Physics2D.gravity times gravityScale.
                body.linearVelocity *= 1f / (1f + step * body.linearDamping);
                body.transform.position += (Vector3)(body.linearVelocity * step);
            }

            List<Collider2D> colliders = Colliders();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    Rigidbody2D bodyA = a.attachedRigidbody;
                    Rigidbody2D bodyB = b.attachedRigidbody;
                    if (!(a.isTrigger || b.isTrigger) || (bodyA == null && bodyB == null) || bodyA == bodyB || !a.Overlaps(b))
                        continue;
                    touching.Add((a, b));
                    if (!_touching.Contains((a, b)))
                    {
                        SendTrigger(a, b, bodyA);
                        SendTrigger(b, a, bodyB);
                    }
                }
            }
            // Only OnTriggerEnter2D is sent; Unity also sends OnTriggerStay2D and OnTriggerExit2D.
            _touching = touching;
        }

        private static void SendTrigger(Collider2D collider, Collider2D other, Rigidbody2D body)
        {
            if (collider == null || other == null)
                return;
            var targets = new List<GameObject> { collider.gameObject };
            if (body != null && body.gameObject != collider.gameObject)
                targets.Add(body.gameObject);
            foreach (GameObject target in targets)
            {
                foreach (Component component in target.Components.ToArray())
                {
                    if (component is MonoBehaviour script && script.isActiveAndEnabled)
                        EngineLoop.Send(script, "OnTriggerEnter2D", other);
                }
            }
        }
    }
}
