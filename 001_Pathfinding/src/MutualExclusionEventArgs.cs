/// <summary>
/// Arguments of <see cref="IMutualExclusion.exclusionChanged"/> event.
/// </summary>
public class MutualExclusionEventArgs : System.EventArgs
{
	/// <summary>
	/// Initializes a new instance of the <see cref="MutualExclusionEventArgs"/> class.
	/// </summary>
	/// <param name="isExcluded">if set to <c>true</c> if given exclusion is excluded; otherwise <c>false</c>.</param>
	public MutualExclusionEventArgs(bool isExcluded)
	{
		// The value is captured when the event is raised, so it does not change even if the
		// exclusion changes later.
		this.IsExcluded = isExcluded;
	}


	/// <summary>
	/// Gets a value indicating whether the given exclusion is excluded; otherwise <c>false</c>.
	/// </summary>
	public bool IsExcluded { get; protected set; }
}
