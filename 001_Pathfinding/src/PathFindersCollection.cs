using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;

/// <summary>
/// A key and its PathFinder
/// </summary>
/// <typeparam name="U">Key type</typeparam>
public class PathFindersCollectionResult<U>
{
    public PathFindersCollectionResult(U key, PathFinder pathFinder)
    {
        this.Key = key;
        this.PathFinder = pathFinder;
    }

    public U Key { get; protected set; }

    public PathFinder PathFinder { get; protected set; }
}

/// <summary>
/// A Collection of PathFinder objects
/// </summary>
/// <typeparam name="T">Key type</typeparam>
public class PathFindersCollection<T>
{
    /// <summary>
    /// Create an instance of a PathFindersCollection
    /// </summary>
    /// <param name="modifiers">IPathModifier list</param>
    public PathFindersCollection(List<IPathModifier> modifiers)
    {
        // Starts ready, since an empty collection has nothing to wait for.
        this.isReady = new ValueObject<bool>(this, true);

        if (modifiers != null)
        {
            // The list is copied, so later changes to the caller's list do not affect this
            // collection.
            this.Modifiers = new List<IPathModifier>(modifiers);
        }

        this.Keys = new List<T>();
        this.PathFinders = new List<PathFinder>();
        this.TagMasks = new List<uint>();
        this.StartPoints = new List<IVector3>();
        this.DestinationPoints = new List<IVector3>();
    }

    /// <summary>
    /// PathModifiers to apply to a Path
    /// </summary>
    List<IPathModifier> Modifiers { get; set; }

    List<T> Keys { get; set; }


    /// <summary>
    /// List of PathFinder
    /// </summary>
    List<PathFinder> PathFinders { get; set; }

    /// <summary>
    /// List of tagmasks
    /// </summary>
    List<UInt32> TagMasks { get; set; }

    /// <summary>
    /// List of starting points
    /// </summary>
    List<IVector3> StartPoints { get; set; }

    /// <summary>
    /// List of destination points
    /// </summary>
    List<IVector3> DestinationPoints { get; set; }

    /// <summary>
    /// Save anything here if you need to
    /// </summary>
    public object Data { get; set; }

    #region Add & Remove
    /// <summary>
    /// Add a path to find.
    /// </summary>
    /// <param name="key">Key for retreiving the requested PathFinder</param>
    /// <param name="start">Path finding start point</param>
    /// <param name="destination">Path finding destination point</param>
    /// <param name="tagMask">Path finding valid A* tagmask</param>
    public void Add(T key, IVector3 start, IVector3 destination, UInt32 tagMask)
    {
        if (start == null)
        {
            throw new ArgumentNullException("start");
        }

        if (destination == null)
        {
            throw new ArgumentNullException("destination");
        }

        // All five lists grow together to keep the same index for the same request; duplicate keys
        // are allowed.
        this.Keys.Add(key);
        this.PathFinders.Add(new PathFinder());
        this.TagMasks.Add(tagMask);
        this.StartPoints.Add(start);
        this.DestinationPoints.Add(destination);

        // Each finder's completion updates IsReady again.
        this.PathFinders.Last().PathCalculated += this.PathFinder_PathCalculated;
    }

    /// <summary>
    /// Remove a PathFinder
    /// </summary>
    /// <param name="key">Key matching</param>
    public void Remove(T key)
    {
        // Walks backwards so RemoveAt does not shift entries still to be checked, and every entry
        // with the key is removed.
        for (int i = this.Keys.Count - 1; i >= 0; i--)
        {
            if (this.Keys[i].Equals(key))
            {
                this.Keys.RemoveAt(i);

                // Unsubscribes before removal so a late result from the removed finder no longer
                // updates IsReady.
                this.PathFinders[i].PathCalculated -= this.PathFinder_PathCalculated;
                this.PathFinders.RemoveAt(i);

                this.TagMasks.RemoveAt(i);
                this.StartPoints.RemoveAt(i);
                this.DestinationPoints.RemoveAt(i);
            }
        }

        if (this.isReadyCheck())
        {
            this.isReady.SetByPassReadOnly(true);
        }
    }

    /// <summary>
    /// Check if add points are available (are their Vector3 available/not null?)
    /// </summary>
    public bool IsStartAndDestinationPointsAvailable()
    {
        // Call this before Start, which reads Vector3 from every point without checking.
        for (int i = 0; i < this.StartPoints.Count; i++)
        {
            if (!this.StartPoints[i].IsAvailable)
            {
                return false;
            }

            if (!this.DestinationPoints[i].IsAvailable)
            {
                return false;
            }
        }

        return true;
    }

    #endregion Add & Remove

    #region Ready, Start

    private ValueObject<bool> isReady;

    /// <summary>
    /// Are all PathFinders done with the their calculations and do they have paths ready to us?
    /// </summary>
    public IValueObject<bool> IsReady { get { return this.isReady; } }

    /// <summary>
    /// Start all PathFinders
    /// </summary>
    public void Start()
    {
        for (int i = 0; i < this.PathFinders.Count; i++)
        {
            this.PathFinders[i].Start(this.StartPoints[i].Vector3, this.DestinationPoints[i].Vector3, this.TagMasks[i], this.Modifiers);
        }

        // Checked right after starting, since some finders may already be done by then.
        this.isReady.SetByPassReadOnly(this.isReadyCheck());
    }

    /// <summary>
    /// Event handler for PathFinder's "PathCalculated" event
    /// </summary>
    /// <param name="e"></param>
    private void PathFinder_PathCalculated(object sender, PathFinderEventArgs e)
    {
        this.isReady.SetByPassReadOnly(this.isReadyCheck());
    }

    /// <summary>
    /// Internal check used to detect if all paths are calculated
    /// </summary>
    private bool isReadyCheck()
    {
        // True only when every finder has finished, whether it succeeded or failed.
        for (int i = 0; i < this.PathFinders.Count; i++)
        {
            if (!this.PathFinders[i].IsPathCalculated)
            {
                return false;
            }
        }

        return true;
    }

    #endregion Ready, Start

    /// <summary>
    /// Return a list of results
    /// </summary>
    /// <returns></returns>
    public List<PathFindersCollectionResult<T>> GetResults()
    {
        return this.GetResults(false);
    }

    /// <summary>
    /// Return a list of results
    /// </summary>
    /// <param name="sortByNodesCount">Sort results by path nodes count</param>
    public List<PathFindersCollectionResult<T>> GetResults(bool sortByNodesCount)
    {
        // Results keep the Add order unless sorting is requested.
        var l = new List<PathFindersCollectionResult<T>>(this.PathFinders.Count);

        for (int i = 0; i < this.Keys.Count; i++)
        {
            PathFindersCollectionResult<T> result = new PathFindersCollectionResult<T>(this.Keys[i], this.PathFinders[i]);
            l.Add(result);
        }

        if (sortByNodesCount)
        {
            // Failed or unstarted finders report int.MaxValue nodes and sort to the end.
            l.Sort((x, y) =>Comparer<int>.Default.Compare(x.PathFinder.NodesCount, y.PathFinder.NodesCount));
        }

        return l;
    }
}
