// Stand-in for Unity's physics (UnityEngine): Rigidbody, a point mass moved by Physics.Simulate. MovePosition and
// MoveRotation take effect at the step; forces and torques gathered between steps are used once.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass = 1;
        public bool isKinematic;
        public bool useGravity = true;
        /// <summary>
        /// This stays zero unless set, whereas Unity computes it from the attached colliders;
        /// Integrate never uses it, so forces act as if applied at position.
        /// </summary>
        public Vector3 centerOfMass;
        public Vector3 velocity;
        public Vector3 angularVelocity;

        Vector3? movePosition;
        Quaternion? moveRotation;
        Vector3 acceleration, velocityChange, angularAcceleration, angularVelocityChange;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public Vector3 worldCenterOfMass { get { return position + rotation * centerOfMass; } }

        public void MovePosition(Vector3 position) { movePosition = position; }

        public void MoveRotation(Quaternion rot) { moveRotation = rot; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            Add(ref acceleration, ref velocityChange, force, mode);
        }

        // Torque turns the body as if its moment of inertia were its mass.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            Add(ref angularAcceleration, ref angularVelocityChange, torque, mode);
        }

        public void Sleep()
        {
            velocity = Vector3.zero;
            angularVelocity = Vector3.zero;
            ClearForces();
        }

        void Add(ref Vector3 perSecond, ref Vector3 atOnce, Vector3 value, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: perSecond += value / mass; break;
                case ForceMode.Acceleration: perSecond += value; break;
                case ForceMode.Impulse: atOnce += value / mass; break;
                case ForceMode.VelocityChange: atOnce += value; break;
            }
        }

        internal void ApplyMoves(float step)
        {
            Vector3 from = position;
            if (movePosition.HasValue) position = movePosition.Value;
            if (moveRotation.HasValue) rotation = moveRotation.Value;
            if (isKinematic) velocity = (position - from) / step;
            movePosition = null;
            moveRotation = null;
        }

        internal void Integrate(float step)
        {
            velocity += (acceleration + (useGravity ? Physics.gravity : Vector3.zero)) * step + velocityChange;
            // Angular velocity is never damped or capped here, whereas Unity applies an angular
            // drag of 0.05 and a maximum angular velocity of 7 rad/s by default.
            angularVelocity += angularAcceleration * step + angularVelocityChange;
            position += velocity * step;
            float angle = angularVelocity.magnitude * step * Mathf.Rad2Deg;
            if (angle > 0) rotation = Quaternion.AngleAxis(angle, angularVelocity) * rotation;
        }

        internal void ClearForces()
        {
            acceleration = velocityChange = angularAcceleration = angularVelocityChange = Vector3.zero;
        }
    }
}
