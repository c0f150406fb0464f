// Stand-in for Unity's physics (UnityEngine): Joint and ConfigurableJoint. A joint holds its body rigidly at the pose
// relative to connectedBody that it had when connected, and breaks when that takes more than breakForce.
// The drive and limit spring settings are kept but do not act.
namespace UnityEngine
{
    [System.Serializable]
    public struct JointDrive
    {
        public float positionSpring;
        public float positionDamper;
        public float maximumForce;
    }

    [System.Serializable]
    public struct SoftJointLimitSpring
    {
        public float spring;
        public float damper;
    }

    public class Joint : Component
    {
        public float breakForce = float.PositiveInfinity;

        internal bool broken;
        Rigidbody connected;
        Vector3 relativePosition;
        Quaternion relativeRotation;

        public Vector3 currentForce { get; private set; }

        public Rigidbody connectedBody
        {
            get { return connected; }
            set
            {
                connected = value;
                if (value == null) return;
                Quaternion inverse = Quaternion.Inverse(value.rotation);
                relativePosition = inverse * (transform.position - value.position);
                relativeRotation = inverse * transform.rotation;
            }
        }

        // The force is the body's mass times its change of velocity over the step; past breakForce the
        // joint lets go and the body keeps the velocity it had.
        internal bool Carry(Rigidbody body, float step)
        {
            Vector3 target = connected.position + connected.rotation * relativePosition;
            Vector3 newVelocity = (target - body.position) / step;
            currentForce = body.mass * (newVelocity - body.velocity) / step;
            if (currentForce.magnitude > breakForce)
            {
                broken = true;
                gameObject.SendMessage("OnJointBreak", currentForce.magnitude);
                Destroy(this);
                return false;
            }
            body.position = target;
            body.rotation = connected.rotation * relativeRotation;
            body.velocity = newVelocity;
            return true;
        }
    }

    public class ConfigurableJoint : Joint
    {
        public JointDrive angularXDrive;
        public SoftJointLimitSpring angularXLimitSpring;
    }
}
