using UnityEngine;
/// <summary>
/// Distance estimates; None disables the heuristic.
/// </summary>
public enum Heuristic
{
    Manhattan,
    DiagonalManhattan,
    Euclidean,
    None,
}
/// <summary>
/// Comparison modes.
/// </summary>
public enum EqualityType { Less, LessOrEqual, Equal, GreaterOrEqual, Greater, NotEqual }
