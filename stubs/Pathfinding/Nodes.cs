// Stand-in for the A* Pathfinding Project's nodes and nearest-node types (the library is not part of this
// program): GraphNode, GridNode, Int3, NNInfo and NNConstraint, only what the game and the other stand-ins use.
using System;
using UnityEngine;

namespace Pathfinding
{
    public abstract class GraphNode
    {
        public Int3 position;
        public bool Walkable { get; set; }
        public uint Tag { get; set; }
        /// <summary>Extra cost of entering this node; 1000 adds one world unit.</summary>
        public uint Penalty { get; set; }
        /// <summary>Connected walkable region, set by AstarPath.FloodFill; 0 for unwalkable nodes.</summary>
        public uint Area { get; set; }
    }

    public class GridNode : GraphNode
    {
        internal readonly GridGraph graph;
        internal readonly int x, z;
        /// <summary>Bit d set: connected to the neighbour in direction d (see GridGraph).</summary>
        internal int connections;

        internal GridNode(GridGraph graph, int x, int z)
        {
            this.graph = graph;
            this.x = x;
            this.z = z;
        }

        public bool ContainsConnection(GraphNode node)
        {
            for (int d = 0; d < 8; d++)
            {
                if ((connections >> d & 1) != 0 && graph.Neighbour(this, d) == node)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>A position in whole millimetres.</summary>
    public struct Int3
    {
        public const int Precision = 1000;
        public int x, y, z;

        public static explicit operator Int3(Vector3 v)
        {
            return new Int3 { x = (int)Math.Round(v.x * Precision), y = (int)Math.Round(v.y * Precision), z = (int)Math.Round(v.z * Precision) };
        }

        public static explicit operator Vector3(Int3 i)
        {
            return new Vector3(i.x / (float)Precision, i.y / (float)Precision, i.z / (float)Precision);
        }
    }

    /// <summary>Result of a nearest-node query; node is null when no node qualified.</summary>
    public struct NNInfo
    {
        public GraphNode node;
        public Vector3 clampedPosition;

        public NNInfo(GraphNode node, Vector3 clampedPosition)
        {
            this.node = node;
            this.clampedPosition = clampedPosition;
        }
    }

    /// <summary>Which nodes a nearest-node query accepts: walkable ones, in area if constrainArea, with a tag bit set in tags.</summary>
    public class NNConstraint
    {
        public bool constrainArea;
        public int area = -1;
        public int tags = -1;

        /// <summary>A new constraint accepting any walkable node.</summary>
        public static NNConstraint Default
        {
            get { return new NNConstraint(); }
        }

        public bool Suitable(GraphNode node)
        {
            return node.Walkable && (!constrainArea || (int)node.Area == area) && (tags >> (int)node.Tag & 1) != 0;
        }
    }

    /// <summary>A path's default constraint: once the start node is found, the end node is sought in its area.</summary>
    public class PathNNConstraint : NNConstraint
    {
        public static new PathNNConstraint Default
        {
            get { return new PathNNConstraint(); }
        }

        public void SetStart(GraphNode node)
        {
            constrainArea = true;
            area = (int)node.Area;
        }
    }
}
