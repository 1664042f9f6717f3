/// <summary>
/// Proxy for a tooltip data binding; it yields null while unbound and passes on ToolTipDataChanged
/// events from the bound object unchanged, sender included.
/// </summary>
public class ProxyToolTipDataBinding : ProxyBinding<IToolTipDataBinding>, IToolTipDataBinding
{
	public ProxyToolTipDataBinding()
		: base()
	{
		// NO OP
	}
	public ProxyToolTipDataBinding(IToolTipDataBinding toolTipDataBinding)
		: base(toolTipDataBinding)
	{
		// NO OP
	}

	#region IToolTipDataBinding
	public event System.EventHandler<ValueChangedEventArgs<ToolTipData>> ToolTipDataChanged;

	public ToolTipData ToolTipData
	{
		get
		{
			if(BindingObject == null)
			{
				return null;
			}
			return BindingObject.ToolTipData;
		}
	}

	private void ToolTipDataBinding_ToolTipDataChanged(object sender, ValueChangedEventArgs<ToolTipData> args)
	{
		if(ToolTipDataChanged != null)
		{
			ToolTipDataChanged(sender, args);
		}
	}
	#endregion

	#region ProxyBinding
	protected override void OnSetBinding(IToolTipDataBinding newBinding)
	{
		// The old binding must be read here, before the base call swaps it, or its event would
		// keep calling this proxy.
		var bindingObject = BindingObject;
		if(bindingObject != null)
		{
			bindingObject.ToolTipDataChanged -= ToolTipDataBinding_ToolTipDataChanged;
		}
		if(newBinding != null)
		{
			newBinding.ToolTipDataChanged += ToolTipDataBinding_ToolTipDataChanged;
		}

		base.OnSetBinding(newBinding);

		// Each rebind announces the value now visible through the proxy, which is null once the
		// binding is cleared.
		ToolTipDataBinding_ToolTipDataChanged(this, new ValueChangedEventArgs<ToolTipData>(ToolTipData));
	}
	#endregion
}
