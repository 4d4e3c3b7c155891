// Stand-in for the Unity engine's 2D physics, kept plain: gravity but no solver. Colliders have
// real bounds; casts report the first collider a shape moves into; each physics step moves dynamic
// bodies by their velocity, stopping them at the first solid collider in the way (the speed into
// it is lost, nothing bounces), and sends the trigger and collision messages of touching pairs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Physics2D.Step walks the bodies and colliders held in its static lists once per call. Each
    /// dynamic body gets gravity added to its velocity. Move then sweeps each solid collider the
    /// body owns against all others and cuts the move short at the nearest hit. UpdateContacts
    /// rebuilds the set of touching pairs from their bounds and compares it with the previous set
    /// to send Enter, Stay or Exit. Casts, overlaps and contacts all work on axis-aligned bounds,
    /// so rotated shapes and circles behave as the boxes around them.
    /// </summary>
    public enum ForceMode2D { Force, Impulse }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    /// <summary>The 3D types exist only as parameter types of the game's 3D callbacks.</summary>
    public class Collider : Component { }

    public class Collision { }

    public abstract class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

        /// <summary>World-space box around the collider, rotation and scale included.</summary>
        public Bounds bounds { get { return ComputeBounds(); } }

        internal abstract Bounds ComputeBounds();

        /// <summary>The nearest Rigidbody2D on this object or above it.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal bool Simulated { get { return enabled && !destroyed && gameObject.IsLive; } }

        protected Bounds FromLocalPoints(Vector2[] points)
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, 0f);
            Vector3 max = new Vector3(float.MinValue, float.MinValue, 0f);
            foreach (Vector2 p in points)
            {
                Vector3 w = transform.TransformPoint(new Vector3(p.x + offset.x, p.y + offset.y, 0f));
                min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), 0f);
                max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), 0f);
            }
            Bounds b = new Bounds();
            b.SetMinMax(min, max);
            return b;
        }

        public bool IsTouching(Collider2D collider)
        {
            return collider != null && collider != this && Simulated && collider.Simulated && Physics2D.Touching(bounds, collider.bounds);
        }

        public bool IsTouchingLayers(int layerMask)
        {
            if (!Simulated) return false;
            Bounds mine = bounds;
            Rigidbody2D body = attachedRigidbody;
            foreach (Collider2D other in Physics2D.s_colliders.ToArray())
            {
                if (other == this || !other.Simulated || (layerMask & (1 << other.gameObject.layer)) == 0) continue;
                if (body != null && other.attachedRigidbody == body) continue;
                if (Physics2D.Touching(mine, other.bounds)) return true;
            }
            return false;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        internal override Bounds ComputeBounds()
        {
            float x = m_Size.x / 2f, y = m_Size.y / 2f;
            return FromLocalPoints(new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(-x, y), new Vector2(x, y) });
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override Bounds ComputeBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return new Bounds(transform.TransformPoint(offset), new Vector3(r * 2f, r * 2f, 0f));
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        [SerializeField] Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        public Vector2[] points
        {
            get { return (Vector2[])m_Points.Clone(); }
            set { m_Points = value == null || value.Length < 2 ? m_Points : (Vector2[])value.Clone(); }
        }

        internal override Bounds ComputeBounds() { return FromLocalPoints(m_Points); }
    }

    public class Rigidbody2D : Component
    {
        [SerializeField] RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        [SerializeField] float m_Mass = 1f;
        public Vector2 velocity;
        /// <summary>
        /// Rotation is never integrated in this stub. angularVelocity and freezeRotation are stored
        /// but not used, whereas Unity turns a dynamic body by its angular velocity.
        /// </summary>
        public float angularVelocity;
        /// <summary>
        /// Drag is never applied in this stub, unlike Unity, where linear drag slows the body every
        /// step.
        /// </summary>
        public float drag;
        public float gravityScale = 1f;
        public bool freezeRotation;
        /// <summary>The velocity at the start of the last step, before anything stopped the body.</summary>
        internal Vector2 impactVelocity;

        public RigidbodyType2D bodyType { get { return m_BodyType; } set { m_BodyType = value; } }

        public bool isKinematic
        {
            get { return m_BodyType == RigidbodyType2D.Kinematic; }
            set { m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public float mass { get { return m_Mass; } set { m_Mass = Math.Max(0.0001f, value); } }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>
        /// This stub sets the position at once. Unity instead moves the body to the position during
        /// the next physics step.
        /// </summary>
        public void MovePosition(Vector2 position) { this.position = position; }

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            velocity += mode == ForceMode2D.Impulse ? force / m_Mass : force / m_Mass * Time.fixedDeltaTime;
        }

        /// <summary>
        /// The position is ignored, so no torque arises. In Unity, a force applied off the centre
        /// of mass also spins the body.
        /// </summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position) { AddForce(force, ForceMode2D.Force); }
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode) { AddForce(force, mode); }

        /// <summary>
        /// Kinematic bodies never move by their velocity in this stub. In Unity, a kinematic body
        /// still moves by its velocity, though forces and gravity do not act on it.
        /// </summary>
        internal bool Moves { get { return m_BodyType == RigidbodyType2D.Dynamic && gameObject.IsLive; } }
    }

    /// <summary>Joints hold their settings; the plain physics does not solve them.</summary>
    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor;
        public Vector2 connectedAnchor;
        public bool autoConfigureConnectedAnchor = true;
    }

    public class SpringJoint2D : AnchoredJoint2D
    {
        public bool autoConfigureDistance = true;
        public float distance = 1f;
        public float frequency = 1f;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public float fraction;

        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public Vector2 normal;
        public Collider2D collider;
        public Collider2D otherCollider;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Collider2D otherCollider;
        public ContactPoint2D[] contacts;
        public Vector2 relativeVelocity;

        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        const float Skin = 0.001f;

        internal static readonly List<Collider2D> s_colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> s_bodies = new List<Rigidbody2D>();
        static readonly HashSet<int> s_ignored = new HashSet<int>();
        static Dictionary<long, Contact> s_contacts = new Dictionary<long, Contact>();

        class Contact
        {
            public Collider2D a;
            public Collider2D b;
            public bool trigger;
        }

        internal static void Reset()
        {
            s_colliders.Clear();
            s_bodies.Clear();
            s_ignored.Clear();
            s_contacts.Clear();
        }

        /// <summary>The project's layer collision matrix: pairs of layers that pass through each other.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
            if (ignore) s_ignored.Add(key); else s_ignored.Remove(key);
        }

        static bool LayersCollide(int a, int b)
        {
            return !s_ignored.Contains(Math.Min(a, b) * 32 + Math.Max(a, b));
        }

        internal static bool Touching(Bounds a, Bounds b)
        {
            return a.min.x <= b.max.x + Skin && a.max.x >= b.min.x - Skin && a.min.y <= b.max.y + Skin && a.max.y >= b.min.y - Skin;
        }

        /// <summary>Unit normal from b towards a along the axis where they overlap least.</summary>
        static Vector2 SeparationNormal(Bounds a, Bounds b)
        {
            float dx = a.center.x - b.center.x, dy = a.center.y - b.center.y;
            float overlapX = a.extents.x + b.extents.x - Math.Abs(dx);
            float overlapY = a.extents.y + b.extents.y - Math.Abs(dy);
            if (overlapX < overlapY) return new Vector2(dx >= 0f ? 1f : -1f, 0f);
            return new Vector2(0f, dy >= 0f ? 1f : -1f);
        }

        /// <summary>
        /// Moves a box of half-size `half` from `origin` along `dir` for `distance`: the distance at
        /// which it first moves into `target`. A box already touching the target hits at 0 only when
        /// it moves into it; moving along or away is no hit.
        /// </summary>
        static bool Sweep(Vector2 origin, Vector2 half, Vector2 dir, float distance, Bounds target, out float hitDistance, out Vector2 normal)
        {
            hitDistance = 0f;
            normal = Vector2.zero;
            Bounds start = new Bounds(origin, new Vector3(half.x * 2f, half.y * 2f, 0f));
            if (Touching(start, target))
            {
                normal = SeparationNormal(start, target);
                return dir == Vector2.zero || Vector2.Dot(dir, normal) < -1E-06f;
            }
            if (dir == Vector2.zero) return false;
            float minX = target.min.x - half.x, maxX = target.max.x + half.x;
            float minY = target.min.y - half.y, maxY = target.max.y + half.y;
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            Vector2 n = Vector2.zero;
            if (!Slab(origin.x, dir.x, minX, maxX, ref tEnter, ref tExit, ref n, new Vector2(-1f, 0f))) return false;
            if (!Slab(origin.y, dir.y, minY, maxY, ref tEnter, ref tExit, ref n, new Vector2(0f, -1f))) return false;
            if (tEnter > tExit || tEnter < 0f || tEnter > distance) return false;
            hitDistance = tEnter;
            normal = n;
            return true;
        }

        static bool Slab(float o, float d, float min, float max, ref float tEnter, ref float tExit, ref Vector2 normal, Vector2 towardsMin)
        {
            if (Math.Abs(d) < 1E-09f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            Vector2 n = towardsMin;
            if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; n = -towardsMin; }
            if (t1 > tEnter) { tEnter = t1; normal = n; }
            if (t2 < tExit) tExit = t2;
            return true;
        }

        static RaycastHit2D Cast(Vector2 origin, Vector2 half, Vector2 direction, float distance, int layerMask, Rigidbody2D ignoreBody)
        {
            RaycastHit2D best = new RaycastHit2D();
            best.distance = float.PositiveInfinity;
            Vector2 dir = direction.normalized;
            if (float.IsInfinity(distance) || distance > 1E+06f) distance = 1E+06f;
            foreach (Collider2D c in s_colliders.ToArray())
            {
                if (!c.Simulated || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (ignoreBody != null && c.attachedRigidbody == ignoreBody) continue;
                float d;
                Vector2 n;
                Bounds b = c.bounds;
                if (!Sweep(origin, half, dir, distance, b, out d, out n) || d >= best.distance) continue;
                best.collider = c;
                best.distance = d;
                best.normal = n;
                best.fraction = distance > 0f ? d / distance : 0f;
                Vector2 centre = origin + dir * d;
                best.point = new Vector2(Mathf.Clamp(centre.x, b.min.x, b.max.x), Mathf.Clamp(centre.y, b.min.y, b.max.y));
            }
            if (best.collider == null) best.distance = 0f;
            return best;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return Cast(origin, Vector2.zero, direction, distance, layerMask, null);
        }

        /// <summary>The box is cast axis-aligned; the angle is not applied.</summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            return Cast(origin, new Vector2(Math.Abs(size.x) / 2f, Math.Abs(size.y) / 2f), direction, distance, layerMask, null);
        }

        /// <summary>The circle is cast as the square around it.</summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            return Cast(origin, new Vector2(radius, radius), direction, distance, layerMask, null);
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            foreach (Collider2D c in s_colliders.ToArray())
            {
                if (!c.Simulated || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                float dx = point.x - Mathf.Clamp(point.x, b.min.x, b.max.x);
                float dy = point.y - Mathf.Clamp(point.y, b.min.y, b.max.y);
                if (dx * dx + dy * dy <= radius * radius) return c;
            }
            return null;
        }

        // ---------------------------------------------------------------- the step

        internal static void Step(float dt)
        {
            foreach (Rigidbody2D body in s_bodies.ToArray())
            {
                if (body.destroyed || !body.Moves) continue;
                body.impactVelocity = body.velocity + gravity * body.gravityScale * dt;
                body.velocity = body.impactVelocity;
                if (body.velocity != Vector2.zero) Move(body, dt);
            }
            UpdateContacts();
        }

        static void Move(Rigidbody2D body, float dt)
        {
            Vector2 delta = body.velocity * dt;
            float distance = delta.magnitude;
            Vector2 dir = delta / distance;
            float allowed = distance;
            Vector2 blockedBy = Vector2.zero;
            foreach (Collider2D own in body.GetComponentsInChildren<Collider2D>())
            {
                if (!own.Simulated || own.isTrigger || own.attachedRigidbody != body) continue;
                Bounds b = own.bounds;
                foreach (Collider2D other in s_colliders.ToArray())
                {
                    if (!other.Simulated || other.isTrigger || other.attachedRigidbody == body) continue;
                    if (!LayersCollide(own.gameObject.layer, other.gameObject.layer)) continue;
                    float d;
                    Vector2 n;
                    if (Sweep(b.center, b.extents, dir, allowed, other.bounds, out d, out n) && d <= allowed) { allowed = d; blockedBy = n; }
                }
            }
            body.transform.position += (Vector3)(dir * allowed);
            float into = Vector2.Dot(body.velocity, blockedBy);
            if (into < 0f) body.velocity -= blockedBy * into;
        }

        static long Key(Collider2D a, Collider2D b)
        {
            long x = System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(a);
            long y = System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(b);
            return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
        }

        static void UpdateContacts()
        {
            Dictionary<long, Contact> now = new Dictionary<long, Contact>();
            Collider2D[] all = s_colliders.ToArray();
            Bounds[] bounds = new Bounds[all.Length];
            Rigidbody2D[] bodies = new Rigidbody2D[all.Length];
            bool[] live = new bool[all.Length];
            for (int i = 0; i < all.Length; i++)
            {
                live[i] = all[i].Simulated;
                if (!live[i]) continue;
                bounds[i] = all[i].bounds;
                bodies[i] = all[i].attachedRigidbody;
                if (bodies[i] != null && bodies[i].bodyType == RigidbodyType2D.Static) bodies[i] = null;
            }
            for (int i = 0; i < all.Length; i++)
            {
                if (!live[i] || bodies[i] == null) continue;
                for (int j = 0; j < all.Length; j++)
                {
                    if (i == j || !live[j] || bodies[j] == bodies[i]) continue;
                    if (bodies[j] != null && j < i) continue;
                    if (!LayersCollide(all[i].gameObject.layer, all[j].gameObject.layer)) continue;
                    bool trigger = all[i].isTrigger || all[j].isTrigger;
                    if (!trigger && bodies[i].bodyType != RigidbodyType2D.Dynamic && (bodies[j] == null || bodies[j].bodyType != RigidbodyType2D.Dynamic)) continue;
                    if (!Touching(bounds[i], bounds[j])) continue;
                    Contact c = new Contact();
                    c.a = all[i];
                    c.b = all[j];
                    c.trigger = trigger;
                    now[Key(all[i], all[j])] = c;
                }
            }

            Dictionary<long, Contact> before = s_contacts;
            s_contacts = now;
            foreach (KeyValuePair<long, Contact> pair in before)
            {
                Contact old;
                if (now.TryGetValue(pair.Key, out old) && old.trigger == pair.Value.trigger) continue;
                Send(pair.Value, "Exit");
            }
            foreach (KeyValuePair<long, Contact> pair in now)
            {
                Contact old;
                bool existed = before.TryGetValue(pair.Key, out old) && old.trigger == pair.Value.trigger;
                Send(pair.Value, existed ? "Stay" : "Enter");
            }
        }

        static void Send(Contact c, string phase)
        {
            if (c.trigger)
            {
                SendTo(c.a, "OnTrigger" + phase + "2D", c.b);
                SendTo(c.b, "OnTrigger" + phase + "2D", c.a);
            }
            else
            {
                SendTo(c.a, "OnCollision" + phase + "2D", MakeCollision(c.a, c.b));
                SendTo(c.b, "OnCollision" + phase + "2D", MakeCollision(c.b, c.a));
            }
        }

        static void SendTo(Collider2D receiver, string message, object arg)
        {
            if (receiver.destroyed) return;
            GameObject go = receiver.gameObject;
            Engine.SendPhysics(go, message, arg);
            Rigidbody2D body = receiver.attachedRigidbody;
            if (body != null && body.gameObject != go) Engine.SendPhysics(body.gameObject, message, arg);
        }

        static Collision2D MakeCollision(Collider2D self, Collider2D other)
        {
            Collision2D col = new Collision2D();
            col.collider = other;
            col.otherCollider = self;
            Bounds a = self.bounds, b = other.bounds;
            ContactPoint2D p = new ContactPoint2D();
            p.normal = SeparationNormal(a, b);
            p.point = new Vector2(
                (Math.Max(a.min.x, b.min.x) + Math.Min(a.max.x, b.max.x)) / 2f,
                (Math.Max(a.min.y, b.min.y) + Math.Min(a.max.y, b.max.y)) / 2f);
            p.collider = other;
            p.otherCollider = self;
            col.contacts = new[] { p };
            Rigidbody2D ra = self.attachedRigidbody, rb = other.attachedRigidbody;
            col.relativeVelocity = (ra != null ? ra.impactVelocity : Vector2.zero) - (rb != null ? rb.impactVelocity : Vector2.zero);
            return col;
        }
    }
}
