// Stand-in for the Unity 4 engine (UnityEngine.dll): physics on boxes. A box or mesh collider turns
// with its transform: rays and the character controller test it in its own frame; overlaps, casts and
// triggers use the world box around it. Rays, overlaps, casts, triggers and the character controller's moves.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PhysicMaterialCombine { Average }

    public sealed class PhysicMaterial : Object
    {
        public float bounciness;
        public PhysicMaterialCombine bounceCombine;
    }

    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public sealed class ControllerColliderHit
    {
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material = new PhysicMaterial();

        // the world box around the collider's own box
        public Bounds bounds
        {
            get
            {
                Bounds own = Box();
                Vector3 size = Vector3.zero;
                for (int i = 0; i < 3; i++)
                {
                    size += Abs(Rotation * Axis(i)) * own.size[i];
                }
                return new Bounds(own.center, size);
            }
        }

        // the box in its own frame: its center in the world and its size along its own axes
        internal virtual Bounds Box() { return new Bounds(transform.position, Abs(transform.lossyScale)); }

        internal virtual Quaternion Rotation { get { return Quaternion.identity; } }

        // a box whose axes are not the world's
        internal bool turned
        {
            get
            {
                for (int i = 0; i < 3; i++)
                {
                    Vector3 a = Abs(Rotation * Axis(i));
                    if (Math.Max(a.x, Math.Max(a.y, a.z)) < 0.9999f)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        internal static Vector3 Axis(int i) { Vector3 a = Vector3.zero; a[i] = 1; return a; }

        internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Bounds Box()
        {
            Vector3 s = transform.lossyScale;
            return new Bounds(transform.position + transform.rotation * Vector3.Scale(s, center), Abs(Vector3.Scale(s, size)));
        }

        internal override Quaternion Rotation { get { return transform.rotation; } }
    }

    /// <summary>
    /// With no mesh in the stub, this collider is the base Box, a unit box scaled and placed by its
    /// transform and turned by its rotation. Unity tests against the mesh's own triangles.
    /// </summary>
    public sealed class MeshCollider : Collider
    {
        internal override Quaternion Rotation { get { return transform.rotation; } }
    }

    public sealed class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2;
        public Vector3 center = Vector3.zero;
        public bool isGrounded;

        /// <summary>
        /// The controller here is an upright box, 2×radius wide and deep and height tall (at least
        /// 2×radius), scaled by the transform. Unity uses a capsule with rounded ends, so edges and
        /// corners that its capsule would slide past stop this box.
        /// </summary>
        internal override Bounds Box()
        {
            Vector3 s = Abs(transform.lossyScale);
            Vector3 size = new Vector3(2 * radius, Math.Max(height, 2 * radius), 2 * radius);
            return new Bounds(transform.position + Vector3.Scale(s, center), Vector3.Scale(s, size));
        }

        // moves axis by axis, stopping flush against the first solid box of another object; then out of
        // each turned box it went into, along the face it went in least
        public CollisionFlags Move(Vector3 motion)
        {
            // There is no stepOffset, skinWidth or minMoveDistance here, and the slope limit is a
            // fixed 45 degrees. A sideways move into a low ledge therefore stops flat against it,
            // where Unity's controller would climb it if it is no higher than stepOffset.
            CollisionFlags flags = CollisionFlags.None;
            List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
            // isGrounded is a plain field that any code can write. Unity's is read-only and is set
            // only by Move.
            isGrounded = false;
            foreach (int axis in new[] { 0, 2, 1 })
            {
                float delta = motion[axis];
                if (delta == 0)
                {
                    continue;
                }
                Bounds box = Physics.BoundsOf(this);
                Collider stop = null;
                foreach (Collider c in Physics.Colliders())
                {
                    if (c.isTrigger || c.gameObject == gameObject || Physics.Ignored(this, c) || c.turned)
                    {
                        continue;
                    }
                    Bounds other = Physics.BoundsOf(c);
                    if (!Physics.Overlap(box, other, axis))
                    {
                        continue;
                    }
                    float gap = delta > 0 ? other.min[axis] - box.max[axis] : other.max[axis] - box.min[axis];
                    if (delta > 0 ? gap >= -1e-4f && gap < delta : gap <= 1e-4f && gap > delta)
                    {
                        delta = delta > 0 ? Math.Max(gap, 0) : Math.Min(gap, 0);
                        stop = c;
                    }
                }
                Vector3 move = Vector3.zero;
                move[axis] = delta;
                transform.position += move;
                if (stop != null)
                {
                    Bounds moved = Physics.BoundsOf(this), other = Physics.BoundsOf(stop);
                    Vector3 normal = Vector3.zero;
                    normal[axis] = motion[axis] > 0 ? -1 : 1;
                    Vector3 point = (Vector3.Max(moved.min, other.min) + Vector3.Min(moved.max, other.max)) / 2;
                    point[axis] = motion[axis] > 0 ? moved.max[axis] : moved.min[axis];
                    hits.Add(new ControllerColliderHit { collider = stop, point = point, normal = normal });
                    if (axis == 1)
                    {
                        flags |= motion.y < 0 ? CollisionFlags.Below : CollisionFlags.Above;
                        isGrounded |= motion.y < 0;
                    }
                    else
                    {
                        flags |= CollisionFlags.Sides;
                    }
                }
            }
            foreach (Collider c in Physics.Colliders())
            {
                if (c.isTrigger || c.gameObject == gameObject || Physics.Ignored(this, c) || !c.turned)
                {
                    continue;
                }
                // the capsule's reach along each of the box's axes
                Vector3 s = Abs(transform.lossyScale);
                float r = radius * s.x, half = Math.Max(height * s.y / 2 - r, 0), least = float.MaxValue;
                Bounds own = c.Box();
                Vector3 local = Quaternion.Inverse(c.Rotation) * (Physics.BoundsOf(this).center - own.center), normal = Vector3.zero;
                for (int i = 0; i < 3 && least > 0; i++)
                {
                    Vector3 axis = c.Rotation * Axis(i);
                    float depth = own.extents[i] + Math.Abs(axis.y) * half + r - Math.Abs(local[i]);
                    if (depth < least)
                    {
                        least = depth;
                        normal = local[i] < 0 ? -axis : axis;
                    }
                }
                if (least <= 0)
                {
                    continue;
                }
                // a walkable face (no steeper than the 45 degree slope limit) holds the controller up, a steeper one pushes it off
                transform.position += normal.y >= Mathf.Cos(45 * Mathf.Deg2Rad) ? Vector3.up * (least / normal.y) : normal * least;
                Vector3 point = Physics.BoundsOf(this).center - Vector3.up * Math.Sign(normal.y) * half - normal * r;
                hits.Add(new ControllerColliderHit { collider = c, point = point, normal = normal });
                flags |= normal.y > 1e-3f ? CollisionFlags.Below : normal.y < -1e-3f ? CollisionFlags.Above : CollisionFlags.Sides;
                isGrounded |= normal.y > 1e-3f;
            }
            foreach (ControllerColliderHit hit in hits)
            {
                Scene.SendTo(gameObject, "OnControllerColliderHit", hit);
            }
            return flags;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        static Dictionary<(int, int), (Collider, Collider)> touching = new Dictionary<(int, int), (Collider, Collider)>();

        internal static void Reset()
        {
            ignored.Clear();
            touching.Clear();
        }

        static (int, int) Pair(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        internal static bool Ignored(Collider a, Collider b) { return ignored.Contains(Pair(a, b)); }

        public static void IgnoreCollision(Collider a, Collider b) { ignored.Add(Pair(a, b)); }

        internal static Bounds BoundsOf(Collider c) { return c.bounds; }

        internal static IEnumerable<Collider> Colliders()
        {
            return Scene.Active().SelectMany(go => go.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed).ToArray();
        }

        static IEnumerable<Collider> Colliders(int mask)
        {
            return Colliders().Where(c => (mask & (1 << c.gameObject.layer)) != 0);
        }

        // strict overlap on the axes other than skip (boxes that only touch don't overlap)
        internal static bool Overlap(Bounds a, Bounds b, int skip)
        {
            for (int i = 0; i < 3; i++)
            {
                if (i != skip && (a.max[i] <= b.min[i] + 1e-5f || b.max[i] <= a.min[i] + 1e-5f))
                {
                    return false;
                }
            }
            return true;
        }

        static bool Inside(Vector3 p, Bounds b)
        {
            return p.x > b.min.x && p.x < b.max.x && p.y > b.min.y && p.y < b.max.y && p.z > b.min.z && p.z < b.max.z;
        }

        // slab test: distance along the ray to the box, with the normal of the face hit
        static bool Intersect(Vector3 origin, Vector3 dir, Bounds b, out float distance, out Vector3 normal)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-9f)
                {
                    if (origin[i] < b.min[i] || origin[i] > b.max[i])
                    {
                        distance = 0;
                        return false;
                    }
                    continue;
                }
                float t1 = (b.min[i] - origin[i]) / dir[i], t2 = (b.max[i] - origin[i]) / dir[i];
                float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
                if (near > tmin)
                {
                    tmin = near;
                    normal = Vector3.zero;
                    normal[i] = dir[i] > 0 ? -1 : 1;
                }
                tmax = Math.Min(tmax, far);
            }
            distance = tmin;
            return tmin <= tmax && tmin >= 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            float best = distance;
            bool found = false;
            foreach (Collider c in Colliders(layerMask))
            {
                // in the box's own frame
                Bounds b = c.Box();
                Quaternion back = Quaternion.Inverse(c.Rotation);
                Vector3 o = b.center + back * (origin - b.center);
                float d;
                Vector3 n;
                if (!Inside(o, b) && Intersect(o, back * dir, b, out d, out n) && d <= best)
                {
                    best = d;
                    found = true;
                    hitInfo = new RaycastHit { point = origin + dir * d, normal = c.Rotation * n, distance = d, collider = c };
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
        {
            return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, distance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance)
        {
            return Raycast(origin, direction, distance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Colliders().Where(c =>
            {
                Bounds b = BoundsOf(c);
                return (Vector3.Max(b.min, Vector3.Min(position, b.max)) - position).magnitude <= radius;
            }).ToArray();
        }

        static Bounds CapsuleBox(Vector3 p0, Vector3 p1, float radius)
        {
            Vector3 r = Vector3.one * radius, min = Vector3.Min(p0, p1) - r, max = Vector3.Max(p0, p1) + r;
            return new Bounds((min + max) / 2, max - min);
        }

        /// <summary>
        /// This tests the box around the capsule rather than the capsule itself. A collider that
        /// only reaches a corner of that box, beyond the rounded ends, counts as overlapping here
        /// but not in Unity.
        /// </summary>
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask)
        {
            Bounds box = CapsuleBox(start, end, radius);
            return Colliders(layerMask).Any(c => Overlap(box, BoundsOf(c), -1));
        }

        // the capsule's box swept along the direction; boxes it starts in are not hit
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float distance, int layerMask)
        {
            Bounds box = CapsuleBox(point1, point2, radius);
            Vector3 dir = direction.normalized;
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = BoundsOf(c);
                float d;
                Vector3 n;
                if (!Overlap(box, b, -1) && Intersect(box.center, dir, new Bounds(b.center, b.size + box.size), out d, out n) && d <= distance)
                {
                    return true;
                }
            }
            return false;
        }

        // each step: OnTriggerEnter, OnTriggerStay and OnTriggerExit to both objects of a pair
        internal static void StepTriggers()
        {
            Collider[] all = Colliders().ToArray();
            Dictionary<(int, int), (Collider, Collider)> now = new Dictionary<(int, int), (Collider, Collider)>();
            foreach (Collider t in all.Where(c => c.isTrigger))
            {
                foreach (Collider c in all)
                {
                    if (c.gameObject != t.gameObject && !Ignored(t, c) && Overlap(BoundsOf(t), BoundsOf(c), -1))
                    {
                        now[Pair(t, c)] = (t, c);
                    }
                }
            }
            foreach (var pair in now)
            {
                if (!touching.ContainsKey(pair.Key))
                {
                    Send(pair.Value, "OnTriggerEnter");
                }
                Send(pair.Value, "OnTriggerStay");
            }
            foreach (var pair in touching)
            {
                if (!now.ContainsKey(pair.Key) && pair.Value.Item1 && pair.Value.Item2)
                {
                    Send(pair.Value, "OnTriggerExit");
                }
            }
            touching = now;
        }

        static void Send((Collider, Collider) pair, string message)
        {
            if (pair.Item1 && pair.Item2)
            {
                Scene.SendTo(pair.Item1.gameObject, message, pair.Item2);
                Scene.SendTo(pair.Item2.gameObject, message, pair.Item1);
            }
        }
    }
}
