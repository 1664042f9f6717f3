public class SimpleValueComponent : ISimpleValueComponent
{
	public object Value { get; set; }

	protected override object OnGetValue()
	{
		return Value;
	}

	/// <summary>
	/// Called when value is set
	/// </summary>
	protected override void OnSetValue(object value)
	{
		Value = value;
	}
}
