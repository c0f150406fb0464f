// Stand-in for Unity's physics (UnityEngine): the step the engine runs after each FixedUpdate round,
// and ForceMode. No collision detection: OnCollisionEnter is never sent.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        // Kinematic moves first, so joints carry their bodies to where the connected bodies are now;
        // then each non-kinematic body is carried by its joint or, if it has none or it breaks, flies freely.
        public static void Simulate(float step)
        {
            Rigidbody[] bodies = Object.FindObjectsOfType<Rigidbody>();
            foreach (Rigidbody body in bodies)
            {
                body.ApplyMoves(step);
            }
            foreach (Rigidbody body in bodies)
            {
                if (!body.isKinematic && !Held(body, step))
                {
                    body.Integrate(step);
                }
                body.ClearForces();
            }
        }

        static bool Held(Rigidbody body, float step)
        {
            foreach (Joint joint in body.GetComponents<Joint>())
            {
                if (!joint.broken && joint.connectedBody != null)
                {
                    return joint.Carry(body, step);
                }
            }
            return false;
        }
    }
}
