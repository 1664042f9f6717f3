/// <summary>
/// Proxy for a transporter cargo binding; it yields null cargo while unbound and relays
/// TransporterCargoChanged from the attached binding, keeping that binding as the sender.
/// </summary>
public class ProxyTransporterCargoBinding : ProxyBinding<ITransporterCargoBinding>, ITransporterCargoBinding
{
	public ProxyTransporterCargoBinding()
		: base()
	{
		// NO OP
	}
	public ProxyTransporterCargoBinding(ITransporterCargoBinding transporterCargoBinding)
		: base(transporterCargoBinding)
	{
		// NO OP
	}

	#region ITransporterCargoBinding
	public event System.EventHandler<ValueChangedEventArgs<ITransporterCargo>> TransporterCargoChanged;

	public ITransporterCargo TransporterCargo
	{
		get
		{
			if(BindingObject == null)
			{
				return null;
			}
			return BindingObject.TransporterCargo;
		}
	}

	private void TransporterCargoBinding_TransporterCargoChanged(object sender, ValueChangedEventArgs<ITransporterCargo> args)
	{
		if(TransporterCargoChanged != null)
		{
			TransporterCargoChanged(sender, args);
		}
	}
	#endregion

	#region ProxyBinding
	protected override void OnSetBinding(ITransporterCargoBinding newBinding)
	{
		// Taken before base.OnSetBinding replaces BindingObject; moving the handler from the old
		// binding to the new one keeps events coming only from the attached binding.
		var bindingObject = BindingObject;
		if(bindingObject != null)
		{
			bindingObject.TransporterCargoChanged -= TransporterCargoBinding_TransporterCargoChanged;
		}
		if(newBinding != null)
		{
			newBinding.TransporterCargoChanged += TransporterCargoBinding_TransporterCargoChanged;
		}

		base.OnSetBinding(newBinding);

		// Sent after the swap with this proxy as sender, so listeners refresh even when the
		// binding was only cleared, in which case they see null cargo.
		TransporterCargoBinding_TransporterCargoChanged(this, new ValueChangedEventArgs<ITransporterCargo>(TransporterCargo));
	}
	#endregion
}
