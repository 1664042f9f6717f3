/*
 * Path calculation outcome: not calculated, error, complete or partial.
 */
using Pathfinding;

public enum PathCompleteState
{
	NotCalculated,
	Error,
	Complete,
	Partial
}
