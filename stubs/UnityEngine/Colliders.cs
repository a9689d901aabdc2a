// Stand-in for UnityEngine's colliders and rigid bodies: an enabled collider makes an object receive Host's mouse events; bodies keep their velocities.
namespace UnityEngine
{
    public class Collider2D : Behaviour { }
    public class Collider : Behaviour { }
    public class BoxCollider2D : Collider2D { }

    public class PointEffector2D : Behaviour
    {
        public float forceMagnitude;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;

        public void AddTorque(float torque) { angularVelocity += torque * Mathf.Rad2Deg * 0.02f; }

        // One physics step: every body on an active object moves by its velocities (no gravity or contacts).
        internal static void Simulate(float dt)
        {
            foreach (GameObject go in PlayerLoop.objects.ToArray())
            {
                Rigidbody2D rb = go.activeInHierarchy ? go.GetComponent<Rigidbody2D>() : null;
                if (rb == null) continue;
                go.transform.position += (Vector3)(rb.velocity * dt);
                if (rb.angularVelocity != 0) go.transform.rotation = Quaternion.Euler(0, 0, rb.angularVelocity * dt) * go.transform.rotation;
            }
        }
    }

    public enum ForceMode { VelocityChange = 2 }

    public class Rigidbody : Component
    {
        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7f;

        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            Vector3 w = angularVelocity + transform.rotation * torque;
            angularVelocity = w.magnitude > maxAngularVelocity ? w.normalized * maxAngularVelocity : w;
        }
    }
}
