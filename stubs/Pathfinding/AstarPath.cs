// Stand-in for the A* Pathfinding Project's AstarPath component and AstarData (the library is not part of this
// program): holds the graphs, scans them in Awake and calculates queued paths in Update.
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

/// <summary>
/// The pathfinding system. Awake makes it active and scans its graphs; if the graphs are set after Awake,
/// call Scan. Paths started with StartPath are calculated, and their callbacks called, in the next Update.
/// </summary>
public class AstarPath : MonoBehaviour
{
    public static AstarPath active;
    public AstarData astarData = new AstarData();
    readonly List<Path> queue = new List<Path>();

    public NavGraph[] graphs
    {
        get { return astarData.graphs; }
        set { astarData.graphs = value; }
    }

    void Awake()
    {
        active = this;
        Scan();
    }

    void OnDestroy()
    {
        if (active == this)
        {
            active = null;
        }
    }

    void Update()
    {
        for (int n = queue.Count; n > 0 && queue.Count > 0; n--)
        {
            Path p = queue[0];
            queue.RemoveAt(0);
            Run(p);
        }
    }

    /// <summary>Builds every grid graph's nodes from physics, then fills the areas.</summary>
    public void Scan()
    {
        foreach (NavGraph graph in graphs)
        {
            GridGraph grid = graph as GridGraph;
            if (grid != null)
            {
                grid.Scan(transform.position);
            }
        }
        FloodFill();
    }

    /// <summary>Renumbers the connected walkable regions (GraphNode.Area).</summary>
    public void FloodFill()
    {
        foreach (NavGraph graph in graphs)
        {
            GridGraph grid = graph as GridGraph;
            if (grid != null)
            {
                grid.FloodFill();
            }
        }
    }

    /// <summary>Graph updates are applied at once; this brings the areas up to date with them.</summary>
    public void FlushGraphUpdates()
    {
        FloodFill();
    }

    /// <summary>The walkable node nearest to position.</summary>
    public NNInfo GetNearest(Vector3 position)
    {
        return GetNearest(position, NNConstraint.Default);
    }

    public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
    {
        GridGraph grid = astarData.gridGraph;
        return grid != null ? grid.GetNearest(position, constraint ?? NNConstraint.Default) : new NNInfo(null, position);
    }

    /// <summary>Queues p (at the front if pushToFront) for the next Update; without an active AstarPath it fails at once.</summary>
    public static void StartPath(Path p, bool pushToFront = false)
    {
        if (active == null)
        {
            Debug.LogError("No AstarPath is active, the path fails");
            Run(p);
            return;
        }
        p.state = PathState.PathQueue;
        active.queue.Insert(pushToFront ? 0 : active.queue.Count, p);
    }

    /// <summary>Calculates a queued p now and calls its callback.</summary>
    public static void WaitForPath(Path p)
    {
        if (active != null && active.queue.Remove(p))
        {
            Run(p);
        }
    }

    static void Run(Path p)
    {
        p.state = PathState.Processing;
        p.Calculate(active != null ? active.astarData.gridGraph : null);
        p.state = PathState.Returned;
        if (p.callback != null)
        {
            p.callback(p);
        }
    }
}

namespace Pathfinding
{
    public class AstarData
    {
        public NavGraph[] graphs = new NavGraph[0];

        /// <summary>The first GridGraph in graphs, or null.</summary>
        public GridGraph gridGraph
        {
            get
            {
                foreach (NavGraph graph in graphs)
                {
                    if (graph is GridGraph)
                    {
                        return (GridGraph)graph;
                    }
                }
                return null;
            }
        }
    }
}
