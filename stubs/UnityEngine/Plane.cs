// Stand-in for Unity's Plane (UnityEngine is not part of this program): only the members the game calls.
namespace UnityEngine
{
    /// <summary>Plane of points p with Dot(normal, p) + distance == 0; normal is normalized.</summary>
    public struct Plane
    {
        private Vector3 m_Normal;

        /// <summary>Plane through inPoint with normal inNormal.</summary>
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            distance = -Vector3.Dot(m_Normal, inPoint);
        }

        /// <summary>Plane through a, b and c; the normal follows Cross(b - a, c - a).</summary>
        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            m_Normal = Vector3.Cross(b - a, c - a).normalized;
            distance = -Vector3.Dot(m_Normal, a);
        }

        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get; set; }

        /// <summary>Signed distance, positive on the side the normal points to.</summary>
        public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(m_Normal, point) + distance; }

        /// <summary>Distance along the ray to the plane; false if parallel or behind the origin (enter is then negative or 0).</summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal);
            float ndot = -Vector3.Dot(ray.origin, m_Normal) - distance;
            if (Mathf.Approximately(vdot, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }
}
