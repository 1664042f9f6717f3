/// <summary>
/// Horizontal tooltip anchor: Left, Middle or Right, valued 0 to 2.
/// </summary>
public enum ToolTipHorizontalAnchor
{
	Left,
	Middle,
	Right
}
