/// <summary>
/// Holds tooltip data, initially null, and raises ToolTipDataChanged when a different value is
/// assigned. The check uses ==, which is reference equality unless ToolTipData overloads it.
/// </summary>
public class ToolTipDataBinding : IToolTipDataBinding
{
	private ToolTipData toolTipData;

	public ToolTipDataBinding()
	{
		// NO OP
	}

	#region IToolTipDataBinding
	public event System.EventHandler<ValueChangedEventArgs<ToolTipData>> ToolTipDataChanged;

	public ToolTipData ToolTipData
	{
		get
		{
			return toolTipData;
		}
		set
		{
			if(value == toolTipData)
			{
				return;
			}

			toolTipData = value;
			if(ToolTipDataChanged != null)
			{
				ToolTipDataChanged(this, new ValueChangedEventArgs<ToolTipData>(toolTipData));
			}
		}
	}
	#endregion
}
