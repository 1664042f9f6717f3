// Stand-in for the A* Pathfinding Project's GridGraph (the library is not part of this program): a grid of
// nodes built from physics, with connections, areas, nearest-node queries, graph updates and A* search.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>Base of the graphs held in AstarPath.graphs.</summary>
    public abstract class NavGraph
    {
    }

    /// <summary>
    /// width × depth square nodes of nodeSize, centred on the AstarPath object's position plus center.
    /// Node (x, z) is nodes[z * width + x], positioned at its cell centre on the ground.
    /// </summary>
    public class GridGraph : NavGraph
    {
        // Directions 0-3 are orthogonal, 4-7 diagonal; diagonal d needs orthogonals d-4 and (d-3)&3.
        static readonly int[] dx = { 1, 0, -1, 0, 1, -1, -1, 1 };
        static readonly int[] dz = { 0, 1, 0, -1, 1, 1, -1, -1 };

        public int width = 10;
        public int depth = 10;
        public float nodeSize = 1f;
        /// <summary>Grid centre, relative to the AstarPath object's position.</summary>
        public Vector3 center;
        public NumNeighbours neighbours = NumNeighbours.Eight;
        /// <summary>Largest height step between connected nodes; 0 means no limit.</summary>
        public float maxClimb;
        /// <summary>Ground layers: a node is walkable only where a ray cast down from fromHeight above the grid hits them. 0 skips the test (flat grid).</summary>
        public LayerMask heightMask;
        public float fromHeight = 100f;

        public GridNode[] nodes = new GridNode[0];

        Vector3 anchor;
        float[] cost;
        int[] parent, seen, closed;
        int searchId;

        internal void Scan(Vector3 origin)
        {
            anchor = origin + center - new Vector3(width * nodeSize / 2f, 0f, depth * nodeSize / 2f);
            nodes = new GridNode[width * depth];
            for (int i = 0; i < nodes.Length; i++)
            {
                nodes[i] = new GridNode(this, i % width, i / width);
                ScanNode(nodes[i]);
            }
            foreach (GridNode node in nodes)
            {
                CalculateConnections(node);
            }
        }

        /// <summary>
        /// In this stub only the downward ground raycast decides walkability. The library's
        /// GridGraph can also test each node for obstacles through its collision settings, which
        /// this stub lacks.
        /// </summary>
        void ScanNode(GridNode node)
        {
            Vector3 p = anchor + new Vector3((node.x + 0.5f) * nodeSize, 0f, (node.z + 0.5f) * nodeSize);
            node.Walkable = true;
            RaycastHit hit;
            if (heightMask.value != 0)
            {
                node.Walkable = Physics.Raycast(p + Vector3.up * fromHeight, -Vector3.up, out hit, fromHeight * 2f, heightMask.value);
                if (node.Walkable)
                {
                    p.y = hit.point.y;
                }
            }
            node.position = (Int3)p;
        }

        void CalculateConnections(GridNode node)
        {
            node.connections = 0;
            if (!node.Walkable)
            {
                return;
            }
            for (int d = 0; d < (neighbours == NumNeighbours.Four ? 4 : 8); d++)
            {
                int x = node.x + dx[d], z = node.z + dz[d];
                if (x < 0 || z < 0 || x >= width || z >= depth
                    || (d >= 4 && ((node.connections >> (d - 4) & 1) == 0 || (node.connections >> ((d - 3) & 3) & 1) == 0)))
                {
                    continue;
                }
                GridNode other = nodes[z * width + x];
                if (other.Walkable && (maxClimb <= 0f || Math.Abs(other.position.y - node.position.y) <= maxClimb * Int3.Precision))
                {
                    node.connections |= 1 << d;
                }
            }
        }

        internal GridNode Neighbour(GridNode node, int d)
        {
            return nodes[(node.z + dz[d]) * width + node.x + dx[d]];
        }

        /// <summary>Numbers the connected walkable regions from 1; unwalkable nodes get area 0.</summary>
        internal void FloodFill()
        {
            foreach (GridNode node in nodes)
            {
                node.Area = 0;
            }
            uint area = 0;
            var stack = new Stack<GridNode>();
            foreach (GridNode start in nodes)
            {
                if (!start.Walkable || start.Area != 0)
                {
                    continue;
                }
                start.Area = ++area;
                stack.Push(start);
                while (stack.Count > 0)
                {
                    GridNode node = stack.Pop();
                    for (int d = 0; d < 8; d++)
                    {
                        GridNode other = (node.connections >> d & 1) != 0 ? Neighbour(node, d) : null;
                        if (other != null && other.Area == 0)
                        {
                            other.Area = area;
                            stack.Push(other);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The suitable node nearest to position in XZ; clampedPosition is position moved horizontally
        /// just inside that node's cell (unchanged when it already lies in it).
        /// </summary>
        internal NNInfo GetNearest(Vector3 position, NNConstraint constraint)
        {
            if (nodes.Length == 0)
            {
                return new NNInfo(null, position);
            }
            float px = (position.x - anchor.x) / nodeSize - 0.5f, pz = (position.z - anchor.z) / nodeSize - 0.5f;
            int cx = Math.Clamp((int)Math.Floor(px + 0.5f), 0, width - 1), cz = Math.Clamp((int)Math.Floor(pz + 0.5f), 0, depth - 1);
            float off = Math.Max(Math.Abs(cx - px), Math.Abs(cz - pz)), bestSq = float.PositiveInfinity;
            GridNode best = null;
            for (int r = 0; r <= Math.Max(width, depth) && (best == null || r <= off || (r - off) * (r - off) <= bestSq); r++)
            {
                for (int z = cz - r; z <= cz + r; z++)
                {
                    for (int x = cx - r; x <= cx + r; x += Math.Abs(z - cz) == r ? 1 : 2 * r)
                    {
                        if (x < 0 || z < 0 || x >= width || z >= depth || !constraint.Suitable(nodes[z * width + x]))
                        {
                            continue;
                        }
                        float sq = (x - px) * (x - px) + (z - pz) * (z - pz);
                        if (sq < bestSq)
                        {
                            bestSq = sq;
                            best = nodes[z * width + x];
                        }
                    }
                }
            }
            if (best == null)
            {
                return new NNInfo(null, position);
            }
            position.x = ClampToCell(position.x, anchor.x + (best.x + 0.5f) * nodeSize);
            position.z = ClampToCell(position.z, anchor.z + (best.z + 0.5f) * nodeSize);
            return new NNInfo(best, position);
        }

        float ClampToCell(float v, float cellCentre)
        {
            float h = nodeSize / 2f;
            return v < cellCentre - h ? cellCentre - h * 0.99f : v > cellCentre + h ? cellCentre + h * 0.99f : v;
        }

        /// <summary>Applies o to every node whose position lies inside o.bounds.</summary>
        public void UpdateArea(GraphUpdateObject o)
        {
            Vector3 min = o.bounds.min, max = o.bounds.max;
            int x0 = Cell(min.x - anchor.x, width), x1 = Cell(max.x - anchor.x, width);
            int z0 = Cell(min.z - anchor.z, depth), z1 = Cell(max.z - anchor.z, depth);
            for (int z = z0; z <= z1; z++)
            {
                for (int x = x0; x <= x1; x++)
                {
                    GridNode node = nodes[z * width + x];
                    Vector3 p = (Vector3)node.position;
                    if (p.x < min.x || p.y < min.y || p.z < min.z || p.x > max.x || p.y > max.y || p.z > max.z)
                    {
                        continue;
                    }
                    if (o.updatePhysics)
                    {
                        ScanNode(node);
                    }
                    if (o.modifyWalkability)
                    {
                        node.Walkable = o.setWalkability;
                    }
                    if (o.modifyTag)
                    {
                        node.Tag = (uint)o.setTag;
                    }
                }
            }
            if (o.updatePhysics || o.modifyWalkability)
            {
                for (int z = Math.Max(z0 - 1, 0); z <= Math.Min(z1 + 1, depth - 1); z++)
                {
                    for (int x = Math.Max(x0 - 1, 0); x <= Math.Min(x1 + 1, width - 1); x++)
                    {
                        CalculateConnections(nodes[z * width + x]);
                    }
                }
            }
        }

        int Cell(float local, int count)
        {
            return (int)Math.Clamp(Math.Floor(local / nodeSize), 0.0, count - 1.0);
        }

        /// <summary>
        /// A* from start to end over walkable connections into nodes whose tag bit is set in enabledTags.
        /// Step cost is the distance between node positions plus the entered node's Penalty / 1000.
        /// </summary>
        internal bool Search(GridNode start, GridNode end, int enabledTags, List<GraphNode> result)
        {
            if (cost == null || cost.Length != nodes.Length)
            {
                cost = new float[nodes.Length];
                parent = new int[nodes.Length];
                seen = new int[nodes.Length];
                closed = new int[nodes.Length];
            }
            searchId++;
            Vector3 goal = (Vector3)end.position;
            var open = new PriorityQueue<GridNode, float>();
            int s = start.z * width + start.x;
            cost[s] = 0f;
            parent[s] = -1;
            seen[s] = searchId;
            open.Enqueue(start, 0f);
            GridNode node;
            while (open.TryDequeue(out node, out _))
            {
                int i = node.z * width + node.x;
                if (node == end)
                {
                    for (; i >= 0; i = parent[i])
                    {
                        result.Add(nodes[i]);
                    }
                    result.Reverse();
                    return true;
                }
                if (closed[i] == searchId)
                {
                    continue;
                }
                closed[i] = searchId;
                Vector3 p = (Vector3)node.position;
                for (int d = 0; d < 8; d++)
                {
                    GridNode other = (node.connections >> d & 1) != 0 ? Neighbour(node, d) : null;
                    int j = other == null ? 0 : other.z * width + other.x;
                    if (other == null || closed[j] == searchId || (enabledTags >> (int)other.Tag & 1) == 0)
                    {
                        continue;
                    }
                    Vector3 q = (Vector3)other.position;
                    float c = cost[i] + (q - p).magnitude + other.Penalty * 0.001f;
                    if (seen[j] != searchId || c < cost[j])
                    {
                        seen[j] = searchId;
                        cost[j] = c;
                        parent[j] = i;
                        open.Enqueue(other, c + (goal - q).magnitude);
                    }
                }
            }
            return false;
        }
    }
}
