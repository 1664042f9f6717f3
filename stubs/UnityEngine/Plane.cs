// Stand-in for Unity's Plane (UnityEngine is not part of this program): only the members the game calls.
namespace UnityEngine
{
    /// <summary>Plane of points p with Dot(normal, p) + distance == 0; normal is normalized.</summary>
    public struct Plane
    {
        private Vector3 m_Normal;

        /// <summary>Plane through a, b and c; the normal follows Cross(b - a, c - a).</summary>
        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            m_Normal = Vector3.Cross(b - a, c - a).normalized;
            distance = -Vector3.Dot(m_Normal, a);
        }

        public float distance { get; set; }

        /// <summary>Signed distance, positive on the side the normal points to.</summary>
        public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(m_Normal, point) + distance; }
    }
}
