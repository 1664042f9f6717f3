// Stand-in for Unity's colliders and LayerMask (Unity is not part of this program): box, sphere and capsule
// colliders with world bounds, ray tests and closest points, plain geometry for Physics.cs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value { get; set; }

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }
    }

    public abstract class Collider : Component
    {
        private bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set { enabledValue = value; }
        }

        internal override bool IsEnabled
        {
            get { return enabledValue; }
        }

        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        /// <summary>
        /// The box is built from the corners even when the collider is disabled or its object is
        /// inactive. Unity returns an empty bounding box in those cases.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                var corners = Corners();
                var result = new Bounds(corners[0], Vector3.zero);
                foreach (var corner in corners)
                {
                    result.Encapsulate(corner);
                }
                return result;
            }
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Intersect(ray, 0f, maxDistance, out hitInfo);
        }

        /// <summary>
        /// World points whose bounding box is the collider's bounds.
        /// </summary>
        internal abstract Vector3[] Corners();

        /// <summary>
        /// The point of the collider nearest to the given point (the point itself when inside).
        /// </summary>
        internal abstract Vector3 ClosestPoint(Vector3 point);

        /// <summary>
        /// Tests a ray against the collider grown by the given radius (a sphere cast); a ray that starts
        /// inside does not hit it.
        /// </summary>
        internal abstract bool Intersect(Ray ray, float radius, float maxDistance, out RaycastHit hit);

        /// <summary>
        /// The segment and radius of a round collider (a sphere has both ends equal); false for boxes.
        /// </summary>
        internal virtual bool Segment(out Vector3 a, out Vector3 b, out float radius)
        {
            a = b = Vector3.zero;
            radius = 0f;
            return false;
        }

        internal bool Live
        {
            get { return !destroyed && enabledValue && gameObject.activeInHierarchy; }
        }

        internal RaycastHit HitAt(Ray ray, float distance, Vector3 normal)
        {
            return new RaycastHit { point = ray.GetPoint(distance), normal = normal.normalized, distance = distance, collider = this };
        }

        protected Vector3 MaxScale(float r)
        {
            var s = transform.lossyScale;
            return Vector3.one * r * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }

        internal static bool RaySphere(Ray ray, Vector3 center, float radius, out float distance)
        {
            var offset = ray.origin - center;
            float b = Vector3.Dot(offset, ray.direction);
            float c = offset.sqrMagnitude - radius * radius;
            distance = 0f;
            if (c <= 0f)
            {
                return false;
            }
            float discriminant = b * b - c;
            if (discriminant < 0f)
            {
                return false;
            }
            distance = -b - Mathf.Sqrt(discriminant);
            return distance >= 0f;
        }

        internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 point)
        {
            var ab = b - a;
            float lengthSquared = ab.sqrMagnitude;
            if (lengthSquared < 1e-12f)
            {
                return a;
            }
            return a + ab * Mathf.Clamp01(Vector3.Dot(point - a, ab) / lengthSquared);
        }
    }

    /// <summary>
    /// A box in the object's local space: rays and closest points are found there.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal virtual Vector3 LocalCenter { get { return center; } }
        internal virtual Vector3 LocalSize { get { return size; } }

        internal override Vector3[] Corners()
        {
            var result = new Vector3[8];
            var half = LocalSize * 0.5f;
            for (int i = 0; i < 8; i++)
            {
                var local = LocalCenter + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                result[i] = transform.TransformPoint(local);
            }
            return result;
        }

        internal override Vector3 ClosestPoint(Vector3 point)
        {
            var local = transform.InverseTransformPoint(point);
            var min = LocalCenter - LocalSize * 0.5f;
            var max = LocalCenter + LocalSize * 0.5f;
            var clamped = new Vector3(Mathf.Clamp(local.x, min.x, max.x), Mathf.Clamp(local.y, min.y, max.y), Mathf.Clamp(local.z, min.z, max.z));
            return transform.TransformPoint(clamped);
        }

        internal override bool Intersect(Ray ray, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            var origin = transform.InverseTransformPoint(ray.origin);
            var direction = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
            var scale = transform.lossyScale;
            // A sphere cast grows the box by the radius along each local axis, so its edges and
            // corners stay square. Unity sweeps a round sphere. Near an edge or corner, this box
            // can therefore report a hit that Unity misses, or a hit at a shorter distance.
            var grow = new Vector3(radius / Mathf.Max(Mathf.Abs(scale.x), 1e-6f), radius / Mathf.Max(Mathf.Abs(scale.y), 1e-6f), radius / Mathf.Max(Mathf.Abs(scale.z), 1e-6f));
            var min = LocalCenter - LocalSize * 0.5f - grow;
            var max = LocalCenter + LocalSize * 0.5f + grow;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int enterAxis = -1;
            float enterSign = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(direction[axis]) < 1e-9f)
                {
                    if (origin[axis] < min[axis] || origin[axis] > max[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[axis] - origin[axis]) / direction[axis];
                float t2 = (max[axis] - origin[axis]) / direction[axis];
                float sign = -1f;
                if (t1 > t2)
                {
                    var swap = t1;
                    t1 = t2;
                    t2 = swap;
                    sign = 1f;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    enterAxis = axis;
                    enterSign = sign;
                }
                exit = Mathf.Min(exit, t2);
            }
            if (enterAxis < 0 || enter > exit || enter < 0f || enter > maxDistance)
            {
                return false;
            }
            var localNormal = Vector3.zero;
            localNormal[enterAxis] = enterSign;
            hit = HitAt(ray, enter, transform.TransformDirection(localNormal));
            hit.point -= hit.normal * radius;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override bool Segment(out Vector3 a, out Vector3 b, out float worldRadius)
        {
            a = b = transform.TransformPoint(center);
            worldRadius = MaxScale(radius).x;
            return true;
        }

        internal override Vector3[] Corners()
        {
            return RoundCorners(this);
        }

        internal override Vector3 ClosestPoint(Vector3 point)
        {
            return RoundClosestPoint(this, point);
        }

        internal override bool Intersect(Ray ray, float radius, float maxDistance, out RaycastHit hit)
        {
            return RoundIntersect(this, ray, radius, maxDistance, out hit);
        }

        internal static Vector3[] RoundCorners(Collider collider)
        {
            Vector3 a, b;
            float r;
            collider.Segment(out a, out b, out r);
            var extent = Vector3.one * r;
            return new[] { a - extent, a + extent, b - extent, b + extent };
        }

        internal static Vector3 RoundClosestPoint(Collider collider, Vector3 point)
        {
            Vector3 a, b;
            float r;
            collider.Segment(out a, out b, out r);
            var axis = ClosestOnSegment(a, b, point);
            var offset = point - axis;
            return offset.magnitude <= r ? point : axis + offset.normalized * r;
        }

        internal static bool RoundIntersect(Collider collider, Ray ray, float grow, float maxDistance, out RaycastHit hit)
        {
            Vector3 a, b;
            float r;
            collider.Segment(out a, out b, out r);
            r += grow;
            hit = new RaycastHit();
            if ((ray.origin - ClosestOnSegment(a, b, ray.origin)).magnitude <= r)
            {
                return false;
            }
            float best = float.PositiveInfinity;
            float distance;
            if (RaySphere(ray, a, r, out distance))
            {
                best = distance;
            }
            if (RaySphere(ray, b, r, out distance))
            {
                best = Mathf.Min(best, distance);
            }
            var ab = b - a;
            float abab = ab.sqrMagnitude;
            if (abab > 1e-12f)
            {
                var crossDirection = Vector3.Cross(ray.direction, ab);
                var crossOrigin = Vector3.Cross(ray.origin - a, ab);
                float qa = crossDirection.sqrMagnitude;
                float qb = 2f * Vector3.Dot(crossDirection, crossOrigin);
                float qc = crossOrigin.sqrMagnitude - r * r * abab;
                float discriminant = qb * qb - 4f * qa * qc;
                if (qa > 1e-12f && discriminant >= 0f)
                {
                    float t = (-qb - Mathf.Sqrt(discriminant)) / (2f * qa);
                    float s = Vector3.Dot(ray.GetPoint(t) - a, ab) / abab;
                    if (t >= 0f && s >= 0f && s <= 1f)
                    {
                        best = Mathf.Min(best, t);
                    }
                }
            }
            if (float.IsPositiveInfinity(best) || best > maxDistance)
            {
                return false;
            }
            var point = ray.GetPoint(best);
            hit = collider.HitAt(ray, best, point - ClosestOnSegment(a, b, point));
            hit.point -= hit.normal * grow;
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override bool Segment(out Vector3 a, out Vector3 b, out float worldRadius)
        {
            var axis = Vector3.zero;
            axis[direction] = Mathf.Max(0f, height * 0.5f - radius);
            a = transform.TransformPoint(center - axis);
            b = transform.TransformPoint(center + axis);
            // The radius is scaled by the largest of all three axes, the capsule's own direction
            // axis included. Unity scales a capsule's radius by the larger of the two other axes
            // only, so results differ under non-uniform scale.
            worldRadius = MaxScale(radius).x;
            return true;
        }

        internal override Vector3[] Corners()
        {
            return SphereCollider.RoundCorners(this);
        }

        internal override Vector3 ClosestPoint(Vector3 point)
        {
            return SphereCollider.RoundClosestPoint(this, point);
        }

        internal override bool Intersect(Ray ray, float radius, float maxDistance, out RaycastHit hit)
        {
            return SphereCollider.RoundIntersect(this, ray, radius, maxDistance, out hit);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }

        public Rigidbody rigidbody
        {
            get { return collider != null ? collider.attachedRigidbody : null; }
        }
    }
}
