// Stand-in for the Unity engine: colliders (box, sphere, capsule) with world bounds and exact ray tests.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        [NonSerialized] internal Rigidbody body;
        [NonSerialized] internal Vector3 lo;
        [NonSerialized] internal Vector3 hi;

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Collider()
        {
            Physics.Register(this);
        }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        public Bounds bounds
        {
            // The bounds are worked out from the transform even when the collider is disabled or
            // its object is inactive, whereas Unity gives an empty bounding box in those cases.
            get { return ComputeBounds(); }
        }

        internal void UpdateBounds()
        {
            Bounds b = ComputeBounds();
            lo = b.min;
            hi = b.max;
        }

        internal virtual Bounds ComputeBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        /// <summary>The distance along the (unit) direction to where the ray enters the shape; no hit when
        /// the origin is inside it, as in Unity.</summary>
        internal virtual bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds ComputeBounds()
        {
            Transform t = transform;
            Quaternion r = t.rotation;
            Vector3 half = Vector3.Scale(size, t.lossyScale) * 0.5f;
            Vector3 extents = Physics.Abs(r * new Vector3(half.x, 0f, 0f)) + Physics.Abs(r * new Vector3(0f, half.y, 0f))
                + Physics.Abs(r * new Vector3(0f, 0f, half.z));
            return new Bounds(t.TransformPoint(center), extents * 2f);
        }

        internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            Transform t = transform;
            Vector3 o = t.InverseTransformPoint(origin);
            Vector3 d = t.InverseTransformPoint(origin + direction) - o;
            normal = Vector3.zero;
            float tmax;
            int axis;
            float sign;
            if (!Physics.Slabs(o - center, d, size * 0.5f, out distance, out tmax, out axis, out sign) || distance < 0f)
                return false;
            Vector3 s = t.lossyScale;
            Vector3 local = Physics.With(Vector3.zero, axis, sign / Physics.Get(s, axis));
            normal = (t.rotation * local).normalized;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        float WorldRadius()
        {
            Vector3 s = Physics.Abs(transform.lossyScale);
            return radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z));
        }

        internal override Bounds ComputeBounds()
        {
            return new Bounds(transform.TransformPoint(center), Vector3.one * (WorldRadius() * 2f));
        }

        internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            Vector3 c = transform.TransformPoint(center);
            float r = WorldRadius();
            normal = Vector3.zero;
            if ((origin - c).sqrMagnitude < r * r || !Physics.RaySphere(origin, direction, c, r, out distance))
            {
                distance = 0f;
                return false;
            }
            normal = (origin + direction * distance - c) / r;
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        /// <summary>The world segment between the two cap centres, and the world radius.</summary>
        void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            Transform t = transform;
            Vector3 s = Physics.Abs(t.lossyScale);
            float along = Physics.Get(s, direction);
            float across = Mathf.Max(Physics.Get(s, (direction + 1) % 3), Physics.Get(s, (direction + 2) % 3));
            r = radius * across;
            float half = Mathf.Max(0f, height * along * 0.5f - r);
            Vector3 axis = t.rotation * Physics.With(Vector3.zero, direction, 1f);
            Vector3 c = t.TransformPoint(center);
            a = c - axis * half;
            b = c + axis * half;
        }

        internal override Bounds ComputeBounds()
        {
            Vector3 a, b;
            float r;
            Segment(out a, out b, out r);
            Bounds result = new Bounds((a + b) * 0.5f, Physics.Abs(b - a) + Vector3.one * (r * 2f));
            return result;
        }

        internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            Vector3 a, b;
            float r;
            Segment(out a, out b, out r);
            distance = float.PositiveInfinity;
            normal = Vector3.zero;
            if ((origin - Physics.ClosestOnSegment(origin, a, b)).sqrMagnitude < r * r)
                return false;
            float t;
            if (Physics.RaySphere(origin, direction, a, r, out t) && t < distance)
                distance = t;
            if (Physics.RaySphere(origin, direction, b, r, out t) && t < distance)
                distance = t;
            Vector3 ab = b - a;
            float length = ab.magnitude;
            if (length > 0f)
            {
                Vector3 axis = ab / length;
                Vector3 m = origin - a;
                Vector3 dp = direction - axis * Vector3.Dot(direction, axis);
                Vector3 mp = m - axis * Vector3.Dot(m, axis);
                float qa = Vector3.Dot(dp, dp);
                float qb = Vector3.Dot(mp, dp);
                float qc = Vector3.Dot(mp, mp) - r * r;
                float disc = qb * qb - qa * qc;
                if (qa > 1e-9f && disc >= 0f)
                {
                    t = (-qb - Mathf.Sqrt(disc)) / qa;
                    float h = Vector3.Dot(origin + direction * t - a, axis);
                    if (t >= 0f && h >= 0f && h <= length && t < distance)
                        distance = t;
                }
            }
            if (float.IsPositiveInfinity(distance))
                return false;
            Vector3 point = origin + direction * distance;
            normal = (point - Physics.ClosestOnSegment(point, a, b)).normalized;
            return true;
        }
    }
}
