/*
 * Callback that receives a pathfinding path.
 */
using Pathfinding;

public delegate void OnPathDelegate(Path p);
