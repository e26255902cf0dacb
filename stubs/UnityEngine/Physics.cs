// Stand-in for the Unity engine's physics as the game's scripts use it: Rigidbody2D bodies that
// move under gravity, forces and impulses at fixed steps; colliders with 2D raycasts against boxes
// and circles and pairs of ignored collisions; joints that hold their motor, suspension and limit
// values; and the 3D raycast against a MeshCollider that gives the texture coordinate painted.
// There is no collision solver: contacts come from the host (Host.Trigger, Host.Collide).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public partial class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1;
        public float gravityScale = 1;
        public bool isKinematic;
        public Vector2 centerOfMass;
        /// <summary>Moment of inertia used for torque; the engine derives it from the colliders.</summary>
        public float inertia = 1;
        [NonSerialized] Vector2 m_Force;
        [NonSerialized] float m_Torque;
        bool m_FixedAngle;

        public bool fixedAngle
        {
            get => m_FixedAngle;
            set { m_FixedAngle = value; if (value) angularVelocity = 0; }
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) velocity += force / mass;
            else m_Force += force;
        }
        public void AddRelativeForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) => AddForce(transform.TransformDirection(force), mode);
        public void AddTorque(float torque) => m_Torque += torque;

        /// <summary>
        /// No linear or angular drag is applied in this stub, unlike Unity, where a Rigidbody2D's
        /// drag slows its velocity each step.
        /// </summary>
        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                velocity += (m_Force / mass + Physics2D.gravity * gravityScale) * dt;
                if (!fixedAngle) angularVelocity += m_Torque / inertia * Mathf.Rad2Deg * dt;
                transform.position += (Vector3)(velocity * dt);
                if (!fixedAngle) transform.Rotate(new Vector3(0, 0, angularVelocity * dt));
            }
            m_Force = Vector2.zero;
            m_Torque = 0;
        }
    }

    public partial class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 center;
        internal virtual bool Raycast(Vector2 origin, Vector2 dir, out float distance) { distance = 0; return false; }
    }

    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override bool Raycast(Vector2 origin, Vector2 dir, out float distance)
        {
            // In the box's own frame the ray meets an axis-aligned box: the slab test.
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 scale = transform.lossyScale;
            Vector2 o = (Vector2)(inv * ((Vector3)origin - transform.TransformPoint(center)));
            Vector2 d = (Vector2)(inv * (Vector3)dir);
            Vector2 half = new Vector2(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y)) / 2;
            float near = 0, far = float.MaxValue;
            distance = 0;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y, h = axis == 0 ? half.x : half.y;
                if (Math.Abs(da) < 1e-7f)
                {
                    if (oa < -h || oa > h) return false;
                    continue;
                }
                float t1 = (-h - oa) / da, t2 = (h - oa) / da;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return false;
            }
            distance = near;
            return true;
        }
    }

    public partial class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool Raycast(Vector2 origin, Vector2 dir, out float distance)
        {
            Vector2 c = transform.TransformPoint(center);
            float r = radius * Math.Abs(transform.lossyScale.x);
            Vector2 oc = origin - c;
            float b = oc.x * dir.x + oc.y * dir.y, q = oc.sqrMagnitude - r * r;
            distance = 0;
            if (q <= 0) return true;
            float disc = b * b - q;
            if (b > 0 || disc < 0) return false;
            distance = -b - (float)Math.Sqrt(disc);
            return true;
        }
    }

    public partial class Collision2D
    {
        public Collider2D collider { get; }
        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;
        internal Collision2D(Collider2D collider, GameObject gameObject) { this.collider = collider; this.gameObject = gameObject; }
    }

    public partial struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public Transform transform => collider ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider;
    }

    public static partial class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static readonly HashSet<(Collider2D, Collider2D)> s_Ignored = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset()
        {
            gravity = new Vector2(0, -9.81f);
            s_Ignored.Clear();
        }

        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true)
        {
            if (ignore) { s_Ignored.Add((a, b)); s_Ignored.Add((b, a)); }
            else { s_Ignored.Remove((a, b)); s_Ignored.Remove((b, a)); }
        }
        public static bool GetIgnoreCollision(Collider2D a, Collider2D b) => s_Ignored.Contains((a, b));

        /// <summary>The nearest enabled collider on a layer in layerMask along the ray; a ray that
        /// starts inside a collider hits it at distance 0.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -5)
        {
            Vector2 dir = direction.normalized;
            var best = new RaycastHit2D { distance = float.MaxValue };
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Raycast(origin, dir, out float d) && d <= distance && d < best.distance)
                {
                    best = new RaycastHit2D { collider = c, distance = d, point = origin + dir * d };
                }
            }
            return best.collider ? best : default;
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>()) body.Step(dt);
        }
    }

    public partial struct JointSuspension2D { public float dampingRatio, frequency, angle; }
    public partial struct JointAngleLimits2D { public float min, max; }

    public partial class Joint2D : Behaviour
    {
        /// <summary>
        /// Joints in this stub only hold their values and never constrain any body, unlike Unity,
        /// where a joint acts on its own Rigidbody2D and on connectedBody.
        /// </summary>
        public Rigidbody2D connectedBody;
    }
    public partial class WheelJoint2D : Joint2D
    {
        public JointSuspension2D suspension = new JointSuspension2D { dampingRatio = 0.7f, frequency = 2, angle = 90 };
    }
    public partial class HingeJoint2D : Joint2D
    {
        public JointAngleLimits2D limits;
    }
    public partial class SpringJoint2D : Joint2D { }

    public partial struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public partial struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Vector2 textureCoord;
        public Collider collider;
    }

    public partial class Collider : Component
    {
        public bool enabled = true;
    }
    public partial class MeshCollider : Collider { public Mesh sharedMesh; }
    public partial class BoxCollider : Collider { }
    public partial class SphereCollider : Collider { }
    public partial class CapsuleCollider : Collider { }

    public static partial class Physics
    {
        /// <summary>Casts against the triangles of every enabled MeshCollider on a layer in layerMask;
        /// the hit carries the texture coordinate interpolated from the mesh's uv.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = -5)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            // Only MeshColliders are tested in this stub, so a BoxCollider, SphereCollider or
            // CapsuleCollider is never hit, unlike Unity.
            foreach (MeshCollider c in Object.FindObjectsOfType<MeshCollider>())
            {
                if (!c.enabled || c.sharedMesh == null || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Mesh mesh = c.sharedMesh;
                Vector3[] v = mesh.vertices.Select(p => c.transform.TransformPoint(p)).ToArray();
                for (int i = 0; i + 2 < mesh.triangles.Length; i += 3)
                {
                    int a = mesh.triangles[i], b = mesh.triangles[i + 1], d = mesh.triangles[i + 2];
                    if (Triangle(ray, v[a], v[b], v[d], out float t, out float u, out float w) && t <= maxDistance && t < hit.distance)
                    {
                        Vector2 uv = mesh.uv[a] * (1 - u - w) + mesh.uv[b] * u + mesh.uv[d] * w;
                        hit = new RaycastHit { point = ray.origin + ray.direction * t, distance = t, textureCoord = uv, collider = c };
                    }
                }
            }
            return hit.collider != null;
        }

        static bool Triangle(Ray ray, Vector3 p0, Vector3 p1, Vector3 p2, out float t, out float u, out float v)
        {
            t = u = v = 0;
            Vector3 e1 = p1 - p0, e2 = p2 - p0, p = Vector3.Cross(ray.direction, e2);
            float det = Vector3.Dot(e1, p);
            if (Math.Abs(det) < 1e-9f) return false;
            Vector3 s = ray.origin - p0;
            u = Vector3.Dot(s, p) / det;
            Vector3 q = Vector3.Cross(s, e1);
            v = Vector3.Dot(ray.direction, q) / det;
            t = Vector3.Dot(e2, q) / det;
            // A negative det is accepted as well, so a ray hits the back face of a triangle here,
            // whereas Unity by default ignores back faces of a mesh collider.
            return u >= 0 && v >= 0 && u + v <= 1 && t >= 0;
        }
    }
}
