// Stand-in for Unity's physics (UnityEngine): Collider and Collision. Nothing detects collisions here, so no
// Collision is ever made and OnCollisionEnter is never sent.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class Collision
    {
        public Rigidbody rigidbody;
    }
}
