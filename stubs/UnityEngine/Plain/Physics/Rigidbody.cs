// Stand-in of the Unity engine: Rigidbody (plain: keeps what is set; no simulation, so forces and torques move nothing;
// MovePosition and MoveRotation place the transform at once).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        public Vector3 angularVelocity { get; set; }

        public bool isKinematic { get; set; }

        public bool useGravity { get; set; } = true;

        public float mass { get; set; } = 1f;

        public RigidbodyConstraints constraints { get; set; }

        public void AddForce(Vector3 force, ForceMode mode)
        {
        }

        public void AddTorque(Vector3 torque)
        {
        }

        public void MovePosition(Vector3 position)
        {
            if (transform != null)
                transform.position = position;
        }

        public void MoveRotation(Quaternion rot)
        {
            if (transform != null)
                transform.rotation = rot;
        }

        // Nothing simulates, so there is nothing to put to sleep or wake.
        public void Sleep()
        {
        }

        public void WakeUp()
        {
        }
    }
}
