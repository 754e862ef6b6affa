// Part of the engine stand-in (replaces Unity): Rigidbody and ForceMode. There is no physics step: a torque changes the spin at once,
// as one fixed step would, and nothing moves the body.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public sealed class Rigidbody : Component
    {
        private Vector3 angularVelocityValue;
        private float maxAngularVelocityValue = 7f;

        public Vector3 angularVelocity
        {
            get { return angularVelocityValue; }
            set { angularVelocityValue = value.magnitude > maxAngularVelocityValue ? value.normalized * maxAngularVelocityValue : value; }
        }

        public float maxAngularVelocity
        {
            get { return maxAngularVelocityValue; }
            set { maxAngularVelocityValue = value; }
        }

        /// <summary>Adds a torque about the body's own axes, taking the inertia as 1 about every axis.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            Vector3 world = transform.rotation * torque;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration)
            {
                world *= Time.fixedDeltaTime;
            }
            angularVelocity = angularVelocityValue + world;
        }
    }
}
