// Stand-in for the A* Pathfinding Project's Path and ABPath (the library is not part of this program): a path
// request, calculated by AstarPath on the GridGraph, and its result.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public abstract class Path
    {
        /// <summary>Called once the path is calculated, whether or not it failed.</summary>
        public OnPathDelegate callback;
        /// <summary>The nodes from start to end.</summary>
        public List<GraphNode> path = new List<GraphNode>();
        /// <summary>The points to walk; node positions until modifiers change them.</summary>
        public List<Vector3> vectorPath = new List<Vector3>();
        /// <summary>Bit t set: nodes with tag t may be entered.</summary>
        public int enabledTags = -1;
        public PathCompleteState CompleteState;
        /// <summary>Used by Pathfinding.Util.LockFreeStack.</summary>
        public Path next;
        internal PathState state;

        public bool error
        {
            get { return CompleteState == PathCompleteState.Error; }
        }

        internal abstract void Calculate(GridGraph graph);
    }

    /// <summary>A path from one point to another.</summary>
    public class ABPath : Path
    {
        public Vector3 originalStartPoint;
        public Vector3 originalEndPoint;
        /// <summary>The requested points, moved into the start and end nodes' cells when they lay outside them.</summary>
        public Vector3 startPoint;
        public Vector3 endPoint;
        /// <summary>Picks the start and end nodes; its tags are set to enabledTags. By default the end node lies in the start node's area.</summary>
        public NNConstraint nnConstraint = PathNNConstraint.Default;

        public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            return new ABPath { originalStartPoint = start, originalEndPoint = end, startPoint = start, endPoint = end, callback = callback };
        }

        internal override void Calculate(GridGraph graph)
        {
            CompleteState = PathCompleteState.Error;
            if (graph == null)
            {
                return;
            }
            NNConstraint constraint = nnConstraint ?? NNConstraint.Default;
            constraint.tags = enabledTags;
            NNInfo start = graph.GetNearest(originalStartPoint, constraint);
            if (start.node != null && constraint is PathNNConstraint)
            {
                ((PathNNConstraint)constraint).SetStart(start.node);
            }
            NNInfo end = graph.GetNearest(originalEndPoint, constraint);
            startPoint = start.clampedPosition;
            endPoint = end.clampedPosition;
            if (start.node == null || end.node == null || start.node.Area != end.node.Area
                || !graph.Search((GridNode)start.node, (GridNode)end.node, enabledTags, path))
            {
                return;
            }
            foreach (GraphNode node in path)
            {
                vectorPath.Add((Vector3)node.position);
            }
            CompleteState = PathCompleteState.Complete;
        }
    }
}
