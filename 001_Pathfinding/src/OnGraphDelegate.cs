/*
 * Callback that receives a pathfinding navigation graph.
 */
using Pathfinding;

public delegate void OnGraphDelegate(NavGraph graph);
