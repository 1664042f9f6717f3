/*
 * Logging levels for path calculations.
 */
using Pathfinding;

public enum PathLog
{
	None,
	Normal,
	Heavy,
	InGame,
	OnlyErrors
}
