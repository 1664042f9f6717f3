/// <summary>
/// Proxy for a progress binding; it reports 1 while unbound and forwards the bound object's
/// ProgressChanged events with their original sender.
/// </summary>
public class ProxyProgressBinding : ProxyBinding<IProgressBinding>, IProgressBinding
{
	public ProxyProgressBinding()
		: base()
	{
	}
	public ProxyProgressBinding(IProgressBinding progressBinding)
		: base(progressBinding)
	{
		// NO OP
	}

	#region IProgressBinding
	public event System.EventHandler<ValueChangedEventArgs<float>> ProgressChanged;

	public float Progress
	{
		get
		{
			if(BindingObject == null)
			{
				return 1f;
			}
			return BindingObject.Progress;
		}
	}

	private void ProgressBinding_ProgressChanged(object sender, ValueChangedEventArgs<float> args)
	{
		if(ProgressChanged != null)
		{
			ProgressChanged(sender, args);
		}
	}
	#endregion

	#region ProxyBinding
	protected override void OnSetBinding(IProgressBinding newBinding)
	{
		// Read before the base call replaces it, so the handler is detached from the old binding.
		var bindingObject = BindingObject;
		if(bindingObject != null)
		{
			bindingObject.ProgressChanged -= ProgressBinding_ProgressChanged;
		}
		if(newBinding != null)
		{
			newBinding.ProgressChanged += ProgressBinding_ProgressChanged;
		}

		base.OnSetBinding(newBinding);

		// Raised after the base call, so listeners get the new binding's progress, or 1 after
		// unbinding.
		ProgressBinding_ProgressChanged(this, new ValueChangedEventArgs<float>(Progress));
	}
	#endregion
}
