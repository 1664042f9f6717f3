// Stand-in for Unity's Vector4 (UnityEngine is not part of this program): only the members the game calls.
using System;

namespace UnityEngine
{
    /// <summary>4D vector (also a homogeneous point or direction for Matrix4x4).</summary>
    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        /// <summary>This vector with magnitude 1, or zero if it is too small to normalize.</summary>
        public Vector4 normalized
        {
            get
            {
                float mag = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
                return mag > 1E-05f ? new Vector4(x / mag, y / mag, z / mag, w / mag) : new Vector4();
            }
        }

        /// <summary>w becomes 0.</summary>
        public static implicit operator Vector4(Vector3 v) { return new Vector4(v.x, v.y, v.z, 0f); }

        /// <summary>Drops w.</summary>
        public static implicit operator Vector3(Vector4 v) { return new Vector3(v.x, v.y, v.z); }
    }
}
