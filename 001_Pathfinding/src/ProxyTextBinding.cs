/// <summary>
/// Proxy for a text binding; it returns an empty string while unbound and forwards TextChanged from
/// the bound object.
/// </summary>
public class ProxyTextBinding : ProxyBinding<ITextBinding>, ITextBinding
{
	public ProxyTextBinding()
		: base()
	{
		// NO OP
	}
	public ProxyTextBinding(ITextBinding textBinding)
		: base(textBinding)
	{
		// NO OP
	}

	#region ITextBinding
	public event System.EventHandler<ValueChangedEventArgs<string>> TextChanged;

	public string Text
	{
		get
		{
			if(BindingObject == null)
			{
				return string.Empty;
			}
			return BindingObject.Text;
		}
	}

	private void TextBinding_TextChanged(object sender, ValueChangedEventArgs<string> args)
	{
		if(TextChanged != null)
		{
			TextChanged(sender, args);
		}
	}
	#endregion

	#region ProxyBinding
	protected override void OnSetBinding(ITextBinding newBinding)
	{
		// Captured before base.OnSetBinding overwrites BindingObject, so the old subscription can
		// be removed.
		var bindingObject = BindingObject;
		if(bindingObject != null)
		{
			bindingObject.TextChanged -= TextBinding_TextChanged;
		}
		if(newBinding != null)
		{
			newBinding.TextChanged += TextBinding_TextChanged;
		}

		base.OnSetBinding(newBinding);

		// Every rebind, including to null, announces the current text with this proxy as sender.
		TextBinding_TextChanged(this, new ValueChangedEventArgs<string>(Text));
	}
	#endregion
}
