// Stand-in for small A* Pathfinding Project types (the library is not part of this program): AstarMath,
// GraphHitInfo, Progress and Pathfinding.Util.Guid, only what the game uses.
using System;
using UnityEngine;

namespace Pathfinding
{
    public static class AstarMath
    {
        /// <summary>Distance from point to the segment from lineStart to lineEnd.</summary>
        public static float DistancePointSegmentStrict(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
        {
            Vector3 segment = lineEnd - lineStart;
            float lengthSq = segment.sqrMagnitude;
            float t = lengthSq > 0f ? Math.Clamp(Vector3.Dot(point - lineStart, segment) / lengthSq, 0f, 1f) : 0f;
            return (lineStart + segment * t - point).magnitude;
        }
    }

    /// <summary>Named by IRaycastableGraph, which nothing implements.</summary>
    public struct GraphHitInfo
    {
    }

    /// <summary>Named by OnScanStatus, which nothing raises.</summary>
    public struct Progress
    {
    }
}

namespace Pathfinding.Util
{
    public struct Guid
    {
        System.Guid value;

        public static Guid NewGuid()
        {
            return new Guid { value = System.Guid.NewGuid() };
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
