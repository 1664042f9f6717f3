// Stand-in for Unity's Ray (UnityEngine is not part of this program): only the members the game calls.
namespace UnityEngine
{
    /// <summary>Half-line from origin along a normalized direction.</summary>
    public struct Ray
    {
        private Vector3 m_Direction;

        /// <summary>The direction is normalized.</summary>
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get; set; }

        /// <summary>Normalized when set.</summary>
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

        /// <summary>origin + direction * distance.</summary>
        public Vector3 GetPoint(float distance) { return origin + m_Direction * distance; }
    }
}
