// Stand-in for Unity's 2D physics (UnityEngine): bodies, box and circle colliders, one-way
// platforms, contact messages and ray casts. Plain but real: colliders do not rotate, and a body
// is pushed out of a solid collider as if both were boxes. There are no 3D colliders.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag;
        public RigidbodyType2D bodyType;
        Vector2 force;

        public bool isKinematic
        {
            get => bodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        /// <summary>
        /// A force acts over the next step; an impulse changes the velocity at once. Only a
        /// dynamic body takes either.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                velocity += force;
            }
            else
            {
                this.force += force;
            }
        }

        internal void Move(float dt)
        {
            velocity += (new Vector2(0, -9.81f) + force) * dt;
            velocity *= 1 / (1 + drag * dt);
            force = default;
            transform.position += (Vector3)(velocity * dt);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal Vector2 center => transform.TransformPoint(offset);

        internal virtual Vector2 extents => default;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override Vector2 extents => size / 2;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 extents => new Vector2(radius, radius);
    }

    public class PlatformEffector2D : Behaviour
    {
        public float rotationalOffset;
    }

    public class Collision2D
    {
        public Collision2D(Collider2D collider)
        {
            this.collider = collider;
        }

        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        // Colliders closer than this touch.
        const float Contact = 0.01f;

        // Each pair in contact, and whether it is a trigger contact.
        static Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        }

        /// <summary>
        /// Every enabled collider in the mask's layers that the ray meets, triggers included,
        /// nearest first; a ray that starts inside a collider meets it at distance 0.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 way = direction.normalized;
            return Colliders()
                .Where(c => (layerMask & 1 << c.gameObject.layer) != 0)
                .Select(c => new RaycastHit2D { collider = c, distance = Meet(c, origin, way) })
                .Where(hit => hit.distance <= distance)
                .OrderBy(hit => hit.distance)
                .ToArray();
        }

        internal static void ClearContacts()
        {
            contacts.Clear();
        }

        /// <summary>
        /// One fixed step: moves the dynamic bodies, pushes them out of the solid colliders that
        /// have no body, then sends the contact messages.
        /// </summary>
        internal static void Step()
        {
            List<Collider2D> colliders = Colliders().ToList();
            Dictionary<Collider2D, Rigidbody2D> bodies = colliders.ToDictionary(c => c, c => c.GetComponentInParent<Rigidbody2D>());
            // Only solid colliders whose object tree has no Rigidbody2D stop a body, so two
            // dynamic bodies pass through each other and a static or kinematic body is no wall
            // here, unlike Unity, where all of these collide. No layer collision matrix is
            // consulted either, whereas Unity skips the layer pairs that are turned off.
            List<Collider2D> walls = colliders.Where(c => !c.isTrigger && bodies[c] is null).ToList();
            foreach (Rigidbody2D body in Engine.SceneObjects().SelectMany(o => o.components.OfType<Rigidbody2D>()).ToList())
            {
                // A kinematic body stays put here even with a velocity set, unlike Unity, where a
                // kinematic Rigidbody2D still moves by its velocity, without gravity or forces.
                if (body.bodyType != RigidbodyType2D.Dynamic)
                {
                    continue;
                }
                float before = body.transform.position.y;
                body.Move(Time.fixedDeltaTime);
                foreach (Collider2D own in colliders.Where(c => c.gameObject == body.gameObject && !c.isTrigger))
                {
                    foreach (Collider2D wall in walls)
                    {
                        PushOut(body, own, wall, before - body.transform.position.y);
                    }
                }
            }

            Dictionary<(Collider2D, Collider2D), bool> now = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Rigidbody2D a = bodies[colliders[i]], b = bodies[colliders[j]];
                    if ((!(a is null) || !(b is null)) && !ReferenceEquals(a, b) && Touch(colliders[i], colliders[j]))
                    {
                        now[(colliders[i], colliders[j])] = colliders[i].isTrigger || colliders[j].isTrigger;
                    }
                }
            }
            foreach (KeyValuePair<(Collider2D, Collider2D), bool> pair in now)
            {
                // A lasting solid contact sends no OnCollisionStay2D here, unlike Unity, which
                // sends it on each physics step while the colliders touch.
                if (!contacts.ContainsKey(pair.Key))
                {
                    Notify(pair.Key, pair.Value, pair.Value ? "OnTriggerEnter2D" : "OnCollisionEnter2D");
                }
                else if (pair.Value)
                {
                    Notify(pair.Key, true, "OnTriggerStay2D");
                }
            }
            foreach (KeyValuePair<(Collider2D, Collider2D), bool> pair in contacts.Where(p => !now.ContainsKey(p.Key)).ToList())
            {
                Notify(pair.Key, pair.Value, pair.Value ? "OnTriggerExit2D" : "OnCollisionExit2D");
            }
            contacts = now;
        }

        static IEnumerable<Collider2D> Colliders()
        {
            return Engine.SceneObjects().SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled);
        }

        /// <summary>
        /// Pushes the body out of the wall the shortest way and stops it along that way. A one-way
        /// platform holds only a body that came down onto it from above, and only while its
        /// effector is not turned.
        /// </summary>
        static void PushOut(Rigidbody2D body, Collider2D own, Collider2D wall, float fell)
        {
            Vector2 gap = own.center - wall.center;
            Vector2 reach = own.extents + wall.extents;
            float overlapX = reach.x - Math.Abs(gap.x), overlapY = reach.y - Math.Abs(gap.y);
            if (overlapX <= 0 || overlapY <= 0)
            {
                return;
            }
            // The effector acts on any collider of its object here, with no usedByEffector flag to
            // check, unlike Unity, where the collider must be marked as used by the effector.
            PlatformEffector2D effector = wall.GetComponent<PlatformEffector2D>();
            if (effector != null)
            {
                float bottomBefore = own.center.y - own.extents.y + fell;
                // Any nonzero rotationalOffset lets every body through here, unlike Unity, where
                // the offset turns the one-way direction instead.
                if (effector.rotationalOffset != 0 || body.velocity.y > 0 || bottomBefore < wall.center.y + wall.extents.y - Contact)
                {
                    return;
                }
                overlapX = float.MaxValue;
            }
            Vector3 position = body.transform.position;
            if (overlapX < overlapY)
            {
                float side = Math.Sign(gap.x) == 0 ? 1 : Math.Sign(gap.x);
                position.x += side * overlapX;
                body.velocity.x = body.velocity.x * side < 0 ? 0 : body.velocity.x;
            }
            else
            {
                float side = Math.Sign(gap.y) == 0 ? 1 : Math.Sign(gap.y);
                position.y += side * overlapY;
                body.velocity.y = body.velocity.y * side < 0 ? 0 : body.velocity.y;
            }
            body.transform.position = position;
        }

        static bool Touch(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D circleA && b is CircleCollider2D circleB)
            {
                return (a.center - b.center).magnitude <= circleA.radius + circleB.radius + Contact;
            }
            if (a is CircleCollider2D || b is CircleCollider2D)
            {
                CircleCollider2D circle = a as CircleCollider2D ?? (CircleCollider2D)b;
                Collider2D box = circle == a ? b : a;
                Vector2 gap = circle.center - box.center;
                Vector2 outside = new Vector2(Math.Max(Math.Abs(gap.x) - box.extents.x, 0), Math.Max(Math.Abs(gap.y) - box.extents.y, 0));
                return outside.magnitude <= circle.radius + Contact;
            }
            Vector2 apart = a.center - b.center;
            Vector2 reach = a.extents + b.extents;
            return Math.Abs(apart.x) <= reach.x + Contact && Math.Abs(apart.y) <= reach.y + Contact;
        }

        /// <summary>
        /// How far along the ray it meets the collider: 0 from inside, infinity when it misses.
        /// </summary>
        static float Meet(Collider2D c, Vector2 origin, Vector2 way)
        {
            Vector2 from = origin - c.center;
            if (c is CircleCollider2D circle)
            {
                float along = from.x * way.x + from.y * way.y;
                float outside = from.x * from.x + from.y * from.y - circle.radius * circle.radius;
                float square = along * along - outside;
                return outside <= 0 ? 0 : along > 0 || square < 0 ? float.PositiveInfinity : -along - (float)Math.Sqrt(square);
            }
            float near = 0, far = float.PositiveInfinity;
            float[] start = { from.x, from.y }, step = { way.x, way.y }, half = { c.extents.x, c.extents.y };
            for (int axis = 0; axis < 2; axis++)
            {
                if (Math.Abs(step[axis]) < 1e-6f)
                {
                    if (Math.Abs(start[axis]) > half[axis])
                    {
                        return float.PositiveInfinity;
                    }
                    continue;
                }
                float t1 = (-half[axis] - start[axis]) / step[axis], t2 = (half[axis] - start[axis]) / step[axis];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : float.PositiveInfinity;
        }

        /// <summary>
        /// Sends the message to the behaviours on both sides: a trigger message gets the other
        /// collider, a collision message a Collision2D of the other side.
        /// </summary>
        static void Notify((Collider2D, Collider2D) pair, bool trigger, string message)
        {
            foreach ((Collider2D to, Collider2D other) in new[] { pair, (pair.Item2, pair.Item1) })
            {
                if (to.destroyed)
                {
                    continue;
                }
                object argument = trigger ? other : new Collision2D(other);
                foreach (MonoBehaviour behaviour in to.gameObject.GetComponents<MonoBehaviour>())
                {
                    Engine.Call(behaviour, message, argument);
                }
            }
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        /// <summary>
        /// The 3D query: the game has no 3D colliders, so it finds nothing.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            // Physics.Raycast always misses here, whatever the ray, unlike Unity, which tests it
            // against the scene's 3D colliders.
            hitInfo = default;
            return false;
        }
    }
}
