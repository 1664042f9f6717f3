/*
 * Callback that takes one pathfinding graph node.
 */
using Pathfinding;

public delegate void NodeDelegate(GraphNode node);
