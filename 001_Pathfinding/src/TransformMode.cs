/// <summary>
/// Owner is 0, so an unset field of this type means Owner.
/// </summary>
public enum TransformMode
{
	/// <summary>
	/// <para>The target value is forced.</para>
	/// </summary>
	Owner = 0,
	/// <summary>
	/// <para>A value can be specified in the inspector. The value used will be this.</para>
	/// </summary>
	Specified = 1,
	/// <summary>
	/// <para>The value is taken from another target.</para>
	/// </summary>
	Target = 2,

}
