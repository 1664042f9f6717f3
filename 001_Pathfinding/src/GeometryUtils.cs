/*
 * Distance heuristic choices for pathfinding estimates, with None meaning no heuristic.
 */
using UnityEngine;
public enum Heuristic
{
    Manhattan,
    DiagonalManhattan,
    Euclidean,
    None,
}
