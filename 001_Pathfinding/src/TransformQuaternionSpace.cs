/// <summary>
/// The @ is needed because global is a C# keyword. Global space is 0 and so the default.
/// </summary>
public enum TransformQuaternionSpace
{
	/// <summary>
	/// <para>The quaternion will be defined relative to global space.</para>
	/// </summary>
	@global = 0,
	/// <summary>
	/// <para>The quaternion will be defined relative to local space.</para>
	/// </summary>
	local = 1,

}
