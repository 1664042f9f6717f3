/// <summary>
/// Represents an exception for read-only objects.
/// </summary>
public class ReadOnlyException : System.Exception
{
	/// <summary>
	/// Initializes a new instance of the <see cref="ReadOnlyException"/> class.
	/// </summary>
	/// <param name="argument">The read-only argument.</param>
	public ReadOnlyException(string argument)
		: base(string.Format("{0} is read-only!", argument))
	{ }
}
