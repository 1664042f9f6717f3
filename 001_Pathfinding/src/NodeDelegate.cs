using Pathfinding;
using Pathfinding.Serialization;

/// <summary>
/// Callback that receives one pathfinding graph node.
/// </summary>
public delegate void NodeDelegate(GraphNode node);
