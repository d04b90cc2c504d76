// Stand-in for Unity's UnityEngine.Rigidbody2D: its linearVelocity moves its object in each
// physics step.
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity { get; set; }
    }
}
