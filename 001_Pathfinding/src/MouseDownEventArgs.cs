/// <summary>
/// Event data for a mouse-down that carries no values beyond EventArgs.
/// </summary>
public class MouseDownEventArgs : System.EventArgs
{
	public MouseDownEventArgs()
	{ }
}
