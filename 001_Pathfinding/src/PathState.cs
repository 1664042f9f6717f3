using Pathfinding;

/// <summary>
/// Stages a path passes through, including the calculation and return queues.
/// </summary>
public enum PathState
{
	Created,
	PathQueue,
	Processing,
	ReturnQueue,
	Returned
}
