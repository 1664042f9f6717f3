// Stand-in for the A* Pathfinding Project's GraphUpdateObject and GraphUpdateScene (the library is not part
// of this program): change the nodes inside some bounds.
using System;
using UnityEngine;
using Pathfinding;

/// <summary>Apply changes the nodes inside this object's collider bounds (or renderer bounds) as set here.</summary>
public class GraphUpdateScene : MonoBehaviour
{
    public bool modifyWalkability;
    public bool setWalkability;
    public bool modifyTag;
    public int setTag;
    /// <summary>Flatter bounds are stretched vertically to this height.</summary>
    public float minBoundsHeight = 1f;

    public void Apply()
    {
        Collider col = GetComponent<Collider>();
        Renderer rend = col == null ? GetComponent<Renderer>() : null;
        GridGraph grid = AstarPath.active != null ? AstarPath.active.astarData.gridGraph : null;
        if ((col == null && rend == null) || grid == null)
        {
            Debug.LogWarning("GraphUpdateScene needs a Collider or Renderer and an active AstarPath with a GridGraph");
            return;
        }
        Bounds b = col != null ? col.bounds : rend.bounds;
        Vector3 size = b.size;
        size.y = Math.Max(size.y, minBoundsHeight);
        grid.UpdateArea(new GraphUpdateObject(new Bounds(b.center, size))
        {
            updatePhysics = false,
            modifyWalkability = modifyWalkability,
            setWalkability = setWalkability,
            modifyTag = modifyTag,
            setTag = setTag
        });
    }
}

namespace Pathfinding
{
    /// <summary>Changes for the nodes whose positions lie inside bounds.</summary>
    public class GraphUpdateObject
    {
        public Bounds bounds;
        /// <summary>Redo the physics test (the ground) before the other changes.</summary>
        public bool updatePhysics = true;
        public bool modifyWalkability;
        public bool setWalkability;
        public bool modifyTag;
        public int setTag;

        public GraphUpdateObject(Bounds b)
        {
            bounds = b;
        }
    }
}
