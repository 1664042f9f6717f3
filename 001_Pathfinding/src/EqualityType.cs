/// <summary>
/// Represents type of equality.
/// </summary>
/// 
public enum EqualityType
{
	/// <summary>
	/// Less than
	/// </summary>
	Less,
	/// <summary>
	/// Less than or Equal ( &lt;= )
	/// </summary>
	LessOrEqual,
	/// <summary>
	/// Equal ( == )
	/// </summary>
	Equal,
	/// <summary>
	/// Greater than or Equal ( &gt;= )
	/// </summary>
	GreaterOrEqual,
	/// <summary>
	/// Greater than
	/// </summary>
	Greater,
	/// <summary>
	/// Not Equal ( != )
	/// </summary>
	NotEqual,
}


/// <summary>
/// Maps an EqualityType onto the sign of Comparer&lt;T&gt;.Default, so T must be comparable or the
/// comparer throws.
/// </summary>
public static class EqualityTypeUtils
{
	public static bool Compare<T>(T x, T y, EqualityType equality)
	{
		var result = System.Collections.Generic.Comparer<T>.Default.Compare(x, y);
		if((equality == EqualityType.Less) && (result < 0)) return true;
		if((equality == EqualityType.LessOrEqual) && ((result < 0) || (result == 0))) return true;
		if((equality == EqualityType.Equal) && (result == 0)) return true;
		if((equality == EqualityType.GreaterOrEqual) && ((result > 0) || (result == 0))) return true;
		if((equality == EqualityType.Greater) && (result > 0)) return true;
		if((equality == EqualityType.NotEqual) && (result != 0)) return true;
		// Reached only when the result does not match the requested relation, or for an
		// EqualityType value outside the enum.
		return false;
	}
}
