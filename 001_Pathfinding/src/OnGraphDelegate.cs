using Pathfinding;
using Pathfinding.Serialization;

/// <summary>
/// Callback that receives a navigation graph.
/// </summary>
public delegate void OnGraphDelegate(NavGraph graph);
