/// <summary>
/// Pathfinding tag masks for picking cells, as passed to MovementUtils.GetRandomCell.
/// </summary>
public static class CellType
{
    /// <summary>
    /// Every tag bit set: any walkable cell, whatever its tag.
    /// </summary>
    public const uint NotBlocked = uint.MaxValue;
}
