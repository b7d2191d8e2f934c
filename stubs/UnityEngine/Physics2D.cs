// Stand-in for the Unity engine's 2D physics (UnityEngine.Physics2D, Collider2D ...): point ray casts, area overlaps and
// trigger messages over the box and circle colliders of active objects; nothing moves by physics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal struct Shape2D
    {
        public Vector2[] Points;
        public Vector2 Center;
        public float Radius;
        public Vector2 Min;
        public Vector2 Max;

        public static Shape2D Polygon(Vector2[] points)
        {
            Shape2D shape = new Shape2D { Points = points, Min = points[0], Max = points[0] };
            foreach (Vector2 p in points)
            {
                shape.Min = new Vector2(Mathf.Min(shape.Min.x, p.x), Mathf.Min(shape.Min.y, p.y));
                shape.Max = new Vector2(Mathf.Max(shape.Max.x, p.x), Mathf.Max(shape.Max.y, p.y));
            }
            return shape;
        }

        public static Shape2D Circle(Vector2 center, float radius)
        {
            Vector2 r = new Vector2(radius, radius);
            return new Shape2D { Center = center, Radius = radius, Min = center - r, Max = center + r };
        }

        private static float Cross(Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }

        private float Area()
        {
            float area = 0f;
            for (int i = 0; i < Points.Length; i++)
            {
                area += Cross(Points[i], Points[(i + 1) % Points.Length]);
            }
            return area;
        }

        public bool Contains(Vector2 p)
        {
            if (Points == null)
            {
                return (p - Center).sqrMagnitude <= Radius * Radius;
            }
            float sign = Math.Sign(Area());
            if (sign == 0f)
            {
                return false;
            }
            for (int i = 0; i < Points.Length; i++)
            {
                Vector2 a = Points[i];
                if (Cross(Points[(i + 1) % Points.Length] - a, p - a) * sign < -1e-6f)
                {
                    return false;
                }
            }
            return true;
        }

        private float DistanceToEdges(Vector2 p)
        {
            float best = float.MaxValue;
            for (int i = 0; i < Points.Length; i++)
            {
                Vector2 a = Points[i];
                Vector2 ab = Points[(i + 1) % Points.Length] - a;
                float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
                best = Mathf.Min(best, (a + ab * t - p).magnitude);
            }
            return best;
        }

        private bool Separated(Shape2D other)
        {
            for (int i = 0; i < Points.Length; i++)
            {
                Vector2 edge = Points[(i + 1) % Points.Length] - Points[i];
                Vector2 axis = new Vector2(-edge.y, edge.x);
                if (axis.sqrMagnitude == 0f)
                {
                    continue;
                }
                float minA = float.MaxValue, maxA = float.MinValue, minB = float.MaxValue, maxB = float.MinValue;
                foreach (Vector2 p in Points)
                {
                    minA = Mathf.Min(minA, Vector2.Dot(p, axis));
                    maxA = Mathf.Max(maxA, Vector2.Dot(p, axis));
                }
                foreach (Vector2 p in other.Points)
                {
                    minB = Mathf.Min(minB, Vector2.Dot(p, axis));
                    maxB = Mathf.Max(maxB, Vector2.Dot(p, axis));
                }
                if (maxA < minB || maxB < minA)
                {
                    return true;
                }
            }
            return false;
        }

        public bool Overlaps(Shape2D other)
        {
            if (Max.x < other.Min.x || other.Max.x < Min.x || Max.y < other.Min.y || other.Max.y < Min.y)
            {
                return false;
            }
            if (Points == null && other.Points == null)
            {
                return (Center - other.Center).magnitude <= Radius + other.Radius;
            }
            if (Points == null)
            {
                return other.Overlaps(this);
            }
            if (Area() == 0f || (other.Points != null && other.Area() == 0f))
            {
                return false;
            }
            if (other.Points == null)
            {
                return Contains(other.Center) || DistanceToEdges(other.Center) <= other.Radius;
            }
            return !Separated(other) && !other.Separated(this);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        [SerializeField]
        private bool m_IsTrigger;

        [SerializeField]
        private Vector2 m_Offset;

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public Vector2 offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }

        public Bounds bounds
        {
            get
            {
                if (!isActiveAndEnabled)
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
                Shape2D shape = WorldShape();
                Vector2 center = (shape.Min + shape.Max) / 2f;
                return new Bounds(new Vector3(center.x, center.y, transform.position.z), shape.Max - shape.Min);
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            return isActiveAndEnabled && WorldShape().Contains(point);
        }

        internal abstract Shape2D WorldShape();
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField]
        private Vector2 m_Size = Vector2.one;

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Shape2D WorldShape()
        {
            Vector2 h = m_Size / 2f;
            Vector2 o = offset;
            Vector2[] corners = { new Vector2(o.x - h.x, o.y - h.y), new Vector2(o.x + h.x, o.y - h.y), new Vector2(o.x + h.x, o.y + h.y), new Vector2(o.x - h.x, o.y + h.y) };
            return Shape2D.Polygon(corners.Select(c => (Vector2)transform.TransformPoint(c)).ToArray());
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [SerializeField]
        private float m_Radius = 0.5f;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override Shape2D WorldShape()
        {
            Vector3 scale = transform.lossyScale;
            return Shape2D.Circle(transform.TransformPoint(offset), m_Radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y)));
        }
    }

    public struct RaycastHit2D
    {
        private readonly Collider2D m_Collider;
        private readonly Vector2 m_Point;

        internal RaycastHit2D(Collider2D collider, Vector2 point)
        {
            m_Collider = collider;
            m_Point = point;
        }

        public Collider2D collider
        {
            get { return m_Collider; }
        }

        public Vector2 point
        {
            get { return m_Point; }
        }

        public float distance
        {
            // Always 0 in this stub, whereas Unity gives the distance from the ray's origin to the
            // hit point.
            get { return 0f; }
        }

        public Transform transform
        {
            get { return m_Collider != null ? m_Collider.transform : null; }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.m_Collider != null;
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        private static Dictionary<(int, int), (Collider2D, Collider2D)> touching = new Dictionary<(int, int), (Collider2D, Collider2D)>();

        private static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            return Object.FindObjectsOfType<Collider2D>()
                .Where(c => c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0)
                .OrderBy(c => c.transform.position.z);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : default(RaycastHit2D);
        }

        // Only what is at a point: the game casts every ray with direction Vector2.zero.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            // Unity casts along any direction up to distance. This stub throws for a non-zero
            // direction and never reads distance, so every hit lies at origin.
            if (direction.sqrMagnitude != 0f)
            {
                throw new NotSupportedException("The engine stand-in casts rays at a point only (direction Vector2.zero)");
            }
            return Colliders(layerMask).Where(c => c.WorldShape().Contains(origin)).Select(c => new RaycastHit2D(c, origin)).ToArray();
        }

        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
        {
            Vector2 min = new Vector2(Mathf.Min(pointA.x, pointB.x), Mathf.Min(pointA.y, pointB.y));
            Vector2 max = new Vector2(Mathf.Max(pointA.x, pointB.x), Mathf.Max(pointA.y, pointB.y));
            Shape2D area = Shape2D.Polygon(new[] { min, new Vector2(max.x, min.y), max, new Vector2(min.x, max.y) });
            return Colliders(layerMask).FirstOrDefault(c => c.WorldShape().Overlaps(area));
        }

        // Called by the engine loop once per frame before Update: trigger messages for pairs where one collider is a trigger.
        internal static void Step()
        {
            Collider2D[] all = Array.FindAll(Object.FindObjectsOfType<Collider2D>(), c => c.enabled);
            Shape2D[] shapes = all.Select(c => c.WorldShape()).ToArray();
            Dictionary<(int, int), (Collider2D, Collider2D)> now = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    // Unity raises trigger messages only when at least one of the two objects has
                    // a Rigidbody2D. Here any two enabled colliders on different objects qualify
                    // when either is a trigger and their shapes overlap.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && shapes[i].Overlaps(shapes[j]))
                    {
                        bool ordered = a.GetInstanceID() < b.GetInstanceID();
                        now[ordered ? (a.GetInstanceID(), b.GetInstanceID()) : (b.GetInstanceID(), a.GetInstanceID())] = ordered ? (a, b) : (b, a);
                    }
                }
            }
            Dictionary<(int, int), (Collider2D, Collider2D)> before = touching;
            touching = now;
            foreach (KeyValuePair<(int, int), (Collider2D, Collider2D)> pair in before)
            {
                if (!now.ContainsKey(pair.Key))
                {
                    Send(pair.Value, "OnTriggerExit2D");
                }
            }
            foreach (KeyValuePair<(int, int), (Collider2D, Collider2D)> pair in now)
            {
                Send(pair.Value, before.ContainsKey(pair.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            }
        }

        private static void Send((Collider2D, Collider2D) pair, string message)
        {
            Notify(pair.Item1, pair.Item2, message);
            Notify(pair.Item2, pair.Item1, message);
        }

        private static void Notify(Collider2D self, Collider2D other, string message)
        {
            if (self.destroyed || !self.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour mb in self.gameObject.GetComponents<MonoBehaviour>())
            {
                if (!mb.destroyed)
                {
                    EngineLoop.CallMessage(mb, message, other);
                }
            }
        }
    }
}
