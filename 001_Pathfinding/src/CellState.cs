/// <summary>
/// Cell states; Invalid is pinned to -1, so Unused is 0 and Valid is 1, making default(CellState)
/// Unused.
/// </summary>
public enum CellState
{
    Invalid = -1,
    Unused,
    Valid,
}
