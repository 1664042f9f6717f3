/// <summary>
/// Plain holder pairing a position with an orientation, both read-only outside subclasses.
/// </summary>
public class SpotData
{
	public SpotData(IVector3 position, IQuaternion orientation)
	{
		Position = position;
		Orientation = orientation;
	}

	public IVector3 Position { get; protected set; }
	public IQuaternion Orientation { get; protected set; }
}
