/// <summary>
/// Vertical tooltip anchor: Top, Middle or Bottom, valued 0 to 2.
/// </summary>
public enum ToolTipVerticalAnchor
{
	Top,
	Middle,
	Bottom
}
