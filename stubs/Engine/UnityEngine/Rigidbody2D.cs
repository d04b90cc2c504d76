// Stand-in for Unity's UnityEngine.Rigidbody2D: its linearVelocity moves its object in each
// physics step, slowed by its linear damping.
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public float linearDamping;

        public Vector2 linearVelocity { get; set; }
    }
}
