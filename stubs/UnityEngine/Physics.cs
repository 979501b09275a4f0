// Stand-in for the Unity engine (UnityEngine): plain physics. Colliders are world-space bounds; ray, sphere and overlap queries test those bounds; trigger pairs get OnTriggerEnter/Stay/Exit each fixed step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public abstract class Collider : Component
    {
        [SerializeField] private bool _enabled = true;
        public bool enabled { get => _enabled; set => _enabled = value; }
        public bool isTrigger { get; set; }
        public PhysicsMaterial sharedMaterial { get; set; }
        /// <summary>World-space axis-aligned bounds of the shape.</summary>
        public abstract Bounds bounds { get; }
        internal bool Live => !destroyed && _enabled && gameObject.activeInHierarchy && gameObject.InScene;
        public Vector3 ClosestPoint(Vector3 p) => bounds.ClosestPoint(p);

        protected Bounds Box(Vector3 localCenter, Vector3 localSize)
        {
            Transform t = transform;
            var b = new Bounds(t.TransformPoint(localCenter), Vector3.zero);
            Vector3 h = localSize * 0.5f;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
                b.Encapsulate(t.TransformPoint(localCenter + corner));
            }
            return b;
        }
    }

    public class PhysicsMaterial : Object { }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => Box(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        public override Bounds bounds
        {
            get
            {
                var size = new Vector3(radius * 2f, radius * 2f, radius * 2f);
                size[direction] = Mathf.Max(height, radius * 2f);
                return Box(center, size);
            }
        }
    }


    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 velocity { get; private set; }
        /// <summary>Grounded when the last move left the bottom at or below the ground height 0.</summary>
        public bool isGrounded { get; private set; }
        public override Bounds bounds => Box(center, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f));

        /// <summary>
        /// Unlike Unity's CharacterController, which slides against other colliders, this stub
        /// checks no colliders at all. It only stops the bottom of the shape at ground height 0,
        /// and that is the only way isGrounded or the Below flag gets set.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 before = transform.position;
            Vector3 after = before + motion;
            float bottomOffset = center.y - height * 0.5f;
            isGrounded = false;
            if (after.y + bottomOffset <= 0f)
            {
                after.y = 0f - bottomOffset;
                isGrounded = true;
            }
            transform.position = after;
            velocity = Time.deltaTime > 0 ? (after - before) / Time.deltaTime : Vector3.zero;
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }
    }



    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers { get; set; } = true;

        private static readonly HashSet<(Collider, Collider)> Touching = new HashSet<(Collider, Collider)>();

        private static IEnumerable<Collider> Colliders() =>
            Engine.SceneObjects().SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Live).ToList();

        private static bool Accept(Collider c, int mask, QueryTriggerInteraction q) =>
            ((1 << c.gameObject.layer) & mask) != 0 &&
            (!c.isTrigger || q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers));

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Raycast(origin, direction, out _, maxDistance, layerMask, q);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, 0f, direction, out hitInfo, maxDistance, layerMask, q);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray.origin, 0f, ray.direction, out hitInfo, maxDistance, layerMask, q);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask, q);

        /// <summary>Casts against each collider's bounds grown by the radius; the nearest hit wins.</summary>
        private static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int mask, QueryTriggerInteraction q)
        {
            // Unity tests sphere and capsule colliders against their true shapes. Here every
            // collider is tested as its axis-aligned bounds, so a ray passing near a corner of a
            // sphere's or rotated box's bounds reports a hit that Unity would miss.
            hitInfo = default;
            var ray = new Ray(origin, direction);
            float best = float.PositiveInfinity;
            foreach (var c in Colliders())
            {
                if (!Accept(c, mask, q)) continue;
                Bounds b = c.bounds;
                b.extents += Vector3.one * radius;
                if (!b.IntersectRay(ray, out float d) || d > maxDistance || d >= best) continue;
                best = d;
                Vector3 p = ray.GetPoint(d);
                hitInfo = new RaycastHit { collider = c, distance = d, point = p - radius * NormalAt(b, p), normal = NormalAt(b, p) };
            }
            return hitInfo.collider != null;
        }

        private static Vector3 NormalAt(Bounds b, Vector3 p)
        {
            Vector3 local = p - b.center;
            Vector3 n = Vector3.zero;
            float best = -1f;
            for (int i = 0; i < 3; i++)
            {
                float e = b.extents[i] > 1e-6f ? Mathf.Abs(local[i]) / b.extents[i] : 0f;
                if (e > best) { best = e; n = Vector3.zero; n[i] = Mathf.Sign(local[i]); }
            }
            return n;
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            int count = 0;
            foreach (var c in Colliders())
            {
                if (count >= results.Length) break;
                if (Accept(c, layerMask, q) && c.bounds.SqrDistance(position) <= radius * radius) results[count++] = c;
            }
            return count;
        }


        /// <summary>Run by the player loop after each FixedUpdate.</summary>
        internal static void SimulateTriggers()
        {
            var all = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    // Unity sends trigger messages only when at least one of the two objects has a
                    // Rigidbody or CharacterController. This stub needs only that one of the two
                    // colliders is a trigger, so any such pair of live colliders fires them.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (a.gameObject == b.gameObject) continue;
                    if (a.bounds.Intersects(b.bounds)) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            foreach (var pair in now)
                Send(pair, Touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in Touching.ToList())
                if (!now.Contains(pair) && pair.Item1 && pair.Item2) Send(pair, "OnTriggerExit");
            Touching.Clear();
            Touching.UnionWith(now);
        }

        private static void Send((Collider a, Collider b) pair, string message)
        {
            if (pair.a && pair.b) Engine.SendMessage(pair.a.gameObject, message, pair.b);
            if (pair.a && pair.b) Engine.SendMessage(pair.b.gameObject, message, pair.a);
        }
    }
}
