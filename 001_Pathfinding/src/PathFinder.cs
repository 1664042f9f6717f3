using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Raised when a PathFinder finishes, with Error set if the A* path failed.
/// </summary>
public class PathFinderEventArgs : EventArgs
{
    public PathFinderEventArgs(PathFinder pathFinder, bool error)
    {
        this.PathFinder = pathFinder;
        this.Error = error;
    }

    /// <summary>
    /// True if any path errors occured
    /// </summary>
    public bool Error { get; set; }

    /// <summary>
    /// The associated PathFinder
    /// </summary>
    public PathFinder PathFinder { get; protected set; }
}

/// <summary>
/// Wraps one A* ABPath request and keeps its result, reachability and the requested endpoints.
/// </summary>
public class PathFinder
{
    /// <summary>
    /// Created on object
    /// </summary>
    public PathFinder()
    {

    }

    #region Events
    /// <summary>
    /// Raised from the A* callback once the path is done, whether it succeeded or failed.
    /// </summary>
    public event EventHandler<PathFinderEventArgs> PathCalculated;
    #endregion

    /// <summary>
    /// Use this object to associate a key with the PathFinder
    /// </summary>
    public object AssociatedObject { get; set; }


    Pathfinding.ABPath Path { get; set; }

    #region PathInformation

    /// <summary>
    /// Return the raw VectorPath
    /// </summary>
    public List<Vector3> VectorPath
    {
        get
        {
            // Throws if no path exists yet or the last request failed, because Path is then null.
            return this.Path.vectorPath;
        }
    }


    public int NodesCount
    {
        get
        {
            // A missing path counts as int.MaxValue nodes, so sorting by node count puts it last.
            return this.Path == null ? int.MaxValue : this.Path.path.Count;
        }
    }

    /// <summary>
    /// Is the last point of the calculated path available
    /// </summary>
    public bool IsLastPointAvailable()
    {
        return !(this.Path == null || this.Path.vectorPath == null || this.Path.vectorPath.Count == 0);
    }

    /// <summary>
    /// Return the last point of the calculated path
    /// </summary>
    /// <returns></returns>
    public Vector3 LastPoint()
    {
        if (this.Path == null || this.Path.vectorPath == null || this.Path.vectorPath.Count == 0)
        {
            throw new GameException("Path==null || VectorPath==null || vectorPath.Length==0");
        }

        // Throws rather than returning a default; call IsLastPointAvailable first.
        return this.Path.vectorPath[this.Path.vectorPath.Count - 1];
    }

    #endregion

    #region stuff

    /// <summary>
    /// PathModifiers to use
    /// </summary>
    List<IPathModifier> Modifiers { get; set; }

    #endregion

    #region Properties

    /// <summary>
    /// Is currently calculating a path?
    /// </summary>
    public bool CalculatingPath { get; protected set; }

    /// <summary>
    /// Finished calculating (Read: Error or Ready to return vectorPath)
    /// </summary>
    public bool IsPathCalculated { get; protected set; }

    /// <summary>
    /// Was the calculated path destination reachable?
    /// </summary>
    public bool IsExactDestinationReachable { get; protected set; }

    /// <summary>
    /// Starting point as requested on start
    /// </summary>
    public Vector3 BaseStart { get; protected set; }

    /// <summary>
    /// Ending point as requested on start
    /// </summary>
    public Vector3 BaseEnd { get; protected set; }

    #endregion

    #region start

    /// <summary>
    /// Start calcullating a path.
    /// </summary>
    /// <param name="start">Starting point</param>
    /// <param name="end">Ending point</param>
    /// <param name="tagMask">PathfindingTags valid mask</param>
    /// <param name="modifier">PathModifiers</param>
    public void Start(Vector3 start, Vector3 end, uint tagMask, List<IPathModifier> modifier)
    {
        this.Start(start, end, tagMask, modifier, false);
    }

    /// <summary>
    /// Start calcullating a path.
    /// </summary>
    /// <param name="start">Starting point</param>
    /// <param name="end">Ending point</param>
    /// <param name="tagMask">PathfindingTags valid mask</param>
    /// <param name="modifiers">PathModifiers</param>
    /// <param name="pushToFronInSearchQueue">See A* AIPath</param>
    public void Start(Vector3 start, Vector3 end, uint tagMask, List<IPathModifier> modifiers, bool pushToFronInSearchQueue)
    {
        this.BaseStart = start;
        this.BaseEnd = end;
        // Results of any earlier request are reset before the new one starts.
        this.IsPathCalculated = false;
        this.CalculatingPath = true;
        this.IsExactDestinationReachable = false;
        this.Modifiers = modifiers;

        var nearestStart = AstarPath.active.GetNearest(this.BaseStart);
        var nearestEnd = AstarPath.active.GetNearest(this.BaseEnd);

        var finalStart = this.BaseStart;
        var finalEnd = this.BaseEnd;

        // If start and end are not in same area, end will be converted to start area
        if (nearestStart.node.Area != nearestEnd.node.Area)
        {
            var nnConstraint = NNConstraint.Default;
            nnConstraint.constrainArea = true;
            nnConstraint.area = (int)nearestStart.node.Area;

            nearestEnd = AstarPath.active.GetNearest(this.BaseEnd, nnConstraint);
            finalEnd = nearestEnd.clampedPosition;
        }

        this.Path = ABPath.Construct(finalStart, finalEnd, this.OnPathCalculated);

        // Only nodes whose tags are in tagMask can be crossed.
        this.Path.enabledTags = (int)tagMask;
        this.Path.nnConstraint = NNConstraint.Default;
        AstarPath.StartPath(this.Path, pushToFronInSearchQueue);
    }

    #endregion


    /// <summary>
    /// A* callback; sets the flags before raising PathCalculated so handlers see the final state.
    /// </summary>
    private void OnPathCalculated(Path p)
    {
        this.IsPathCalculated = true;
        this.CalculatingPath = false;

        if (p.error)
        {
            // A failed path is dropped, so VectorPath would throw and NodesCount returns
            // int.MaxValue.
            this.Path = null;
            this.IsExactDestinationReachable = false;
        }
        else
        {

            if (this.Modifiers != null)
            {
                // Modifiers run before the end point is checked, so the check uses the modified
                // path.
                this.RunModifiers(p, this.Modifiers);
            }

            ABPath abPath = p as ABPath;
            if (p.vectorPath != null && p.vectorPath.Count > 0)
            {
                this.IsExactDestinationReachable = true;

                // The destination counts as reached only when the path ends at the
                // requested end on the XZ plane, since the end may have been moved
                // into the start's area.
                Vector3 deltaWithYSnapped = Vector3.Scale(new Vector3(1, 0, 1), p.vectorPath.Last() - this.BaseEnd);

                // For example, an end 0.02 off on x is not reached, while any difference in height
                // is ignored.
                if (Mathf.Abs(deltaWithYSnapped.x) > .01f || Mathf.Abs(deltaWithYSnapped.z) > .01f)
                {
                    this.IsExactDestinationReachable = false;
                }
            }
            else
            {
                this.IsExactDestinationReachable = false;
            }
        }

        if (this.PathCalculated != null)
        {
            this.PathCalculated(this, new PathFinderEventArgs(this, p.error));
        }
    }


    /// <summary>
    /// Run the given PathModifiers on the Path using A* framework
    /// </summary>
    /// <param name="path"></param>
    /// <param name="modifiers"></param>
    private void RunModifiers(Path path, List<IPathModifier> modifiers)
    {
        if (modifiers == null)
        {
            throw new ArgumentNullException("modifiers");
        }

        if (path == null)
        {
            throw new ArgumentNullException("path");
        }

        ModifierData prevMods = ModifierData.All;

        for (int i = 0; i < modifiers.Count; i++)
        {
            IPathModifier mod = modifiers[i];

            // Each modifier gets the previous one's output converted to the input it needs; the
            // first one starts from ModifierData.All.
            ModifierData converted = ModifierConverter.Convert(path, prevMods, mod.input);

            if (converted == ModifierData.None)
            {
                // A chain whose outputs cannot be converted stops with an exception instead of
                // running on unmatched data.
                throw new GameException("Cannot convert modifier output.");
            }

            mod.Apply(path, converted);

            prevMods = mod.output;
        }
    }

    /// <summary>
    /// Use A* path length calculation helper method
    /// </summary>
    /// <returns></returns>
    public float CalculatePathLength()
    {
        // With no path the helper receives null.
        var path = this.Path != null ? this.Path.vectorPath.ToArray() : null;
        return MovementUtils.CalculatePathLength(path);
    }
}
