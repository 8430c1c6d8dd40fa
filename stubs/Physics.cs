// Stand-in for the Unity engine, not Unity itself: a small physics step with axis-aligned box colliders,
// rigid bodies, Raycast, Linecast and OnCollisionEnter, with the members that src/ uses.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    /// <summary>A solid box: a unit box scaled by the object's world scale, around its world position.</summary>
    public class BoxCollider : Component
    {
        /// <summary>
        /// The box follows only the object's position and world scale and ignores its rotation,
        /// with no center or size of its own, unlike Unity's BoxCollider.
        /// </summary>
        internal Vector3 min => transform.position - transform.lossyScale / 2;
        internal Vector3 max => transform.position + transform.lossyScale / 2;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        /// <summary>
        /// Step never reads angularVelocity, so bodies in this stub never turn, unlike Unity.
        /// </summary>
        public Vector3 angularVelocity;
        public bool isKinematic;
        public float mass = 1;
        internal Vector3 force;
        internal List<BoxCollider> contacts = new List<BoxCollider>();

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Impulse)
            {
                velocity += force / mass;
            }
            else
            {
                this.force += force;
            }
        }
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    public struct RaycastHit
    {
        public Transform transform { get; internal set; }
    }

    public static class LayerMask
    {
        /// <summary>
        /// The layer names are fixed in this stub, whereas Unity reads them from the project's
        /// layer settings.
        /// </summary>
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ground", "GameItem", "Official" };
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(layers, layerName);
    }

    public static class Physics
    {
        const float gravity = -9.81f;

        static IEnumerable<BoxCollider> Colliders(int layerMask) =>
            Engine.all.OfType<BoxCollider>().Where(c => Engine.Live(c) && (layerMask >> c.gameObject.layer & 1) == 1);

        /// <summary>The nearest collider in the mask that the ray enters within maxDistance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float nearest = maxDistance;
            direction.Normalize();
            foreach (var c in Colliders(layerMask))
            {
                if (Meets(c, origin, direction, out float enter) && enter >= 0 && enter <= nearest)
                {
                    nearest = enter;
                    hitInfo.transform = c.transform;
                }
            }
            return hitInfo.transform != null;
        }

        /// <summary>True when a collider in the mask lies on the segment, touching included.</summary>
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) =>
            Colliders(layerMask).Any(c => Meets(c, start, end - start, out float enter) && enter <= 1);

        /// <summary>Whether the line origin + t * direction meets the box for some t >= 0, and the t where it enters.</summary>
        static bool Meets(BoxCollider c, Vector3 origin, Vector3 direction, out float enter)
        {
            enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            Vector3 min = c.min, max = c.max;
            for (int i = 0; i < 3; i++)
            {
                if (direction[i] == 0)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float a = (min[i] - origin[i]) / direction[i], b = (max[i] - origin[i]) / direction[i];
                enter = Mathf.Max(enter, Mathf.Min(a, b));
                exit = Mathf.Min(exit, Mathf.Max(a, b));
            }
            return enter <= exit && exit >= 0;
        }

        /// <summary>
        /// Moves every body that isn't kinematic by its forces, gravity and velocity, then pushes it out of
        /// each collider it overlaps along the axis of least overlap. A new contact sends OnCollisionEnter.
        /// </summary>
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            var solids = Engine.all.OfType<BoxCollider>().Where(Engine.Live).ToList();
            foreach (var body in Engine.all.OfType<Rigidbody>().Where(Engine.Live).ToList())
            {
                Vector3 force = body.force;
                body.force = Vector3.zero;
                if (body.isKinematic)
                {
                    continue;
                }
                body.velocity += force * (dt / body.mass) + Vector3.up * (gravity * dt);
                body.transform.position += body.velocity * dt;
                var box = body.GetComponent<BoxCollider>();
                var contacts = new List<BoxCollider>();
                foreach (var solid in solids)
                {
                    if (box == null || solid.gameObject == body.gameObject || !Overlap(box, solid, out int axis, out float push))
                    {
                        continue;
                    }
                    contacts.Add(solid);
                    Vector3 p = body.transform.position, v = body.velocity;
                    p[axis] += push;
                    v[axis] = 0;
                    body.transform.position = p;
                    body.velocity = v;
                    if (!body.contacts.Contains(solid))
                    {
                        // Only the moving body's scripts get OnCollisionEnter here; Unity sends it
                        // to the scripts of both objects in the collision.
                        foreach (var script in body.gameObject.components.OfType<MonoBehaviour>().ToList())
                        {
                            Engine.Send(script, "OnCollisionEnter", new Collision { gameObject = solid.gameObject });
                        }
                    }
                }
                body.contacts = contacts;
            }
        }

        static bool Overlap(BoxCollider a, BoxCollider b, out int axis, out float push)
        {
            axis = 0;
            push = float.MaxValue;
            Vector3 aMin = a.min, aMax = a.max, bMin = b.min, bMax = b.max;
            for (int i = 0; i < 3; i++)
            {
                float up = bMax[i] - aMin[i], down = aMax[i] - bMin[i];
                if (up <= 0 || down <= 0)
                {
                    return false;
                }
                if (Mathf.Min(up, down) < System.Math.Abs(push))
                {
                    axis = i;
                    push = up < down ? up : -down;
                }
            }
            return true;
        }
    }
}
