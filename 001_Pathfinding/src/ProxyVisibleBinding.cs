/*
 * Proxy for a visibility binding; it reports visible while unbound and forwards VisibleChanged
 * from the bound object with the sender unchanged.
 */
using UnityEngine;

public class ProxyVisibleBinding : ProxyBinding<IVisibleBinding>, IVisibleBinding {

	public ProxyVisibleBinding()
		: base()
	{
		// NO OP
	}
	public ProxyVisibleBinding(IVisibleBinding visibleBinding)
		: base(visibleBinding)
	{
		// NO OP
	}

	#region IVisibleBinding implementation

	public event System.EventHandler<ValueChangedEventArgs<bool>> VisibleChanged;

	public bool Visible
	{
		get
		{
			if(BindingObject == null)
			{
				return true;
			}
			return BindingObject.Visible;
		}
	}
	
	void VisibleBinding_VisibleChanged(object sender, ValueChangedEventArgs<bool> args)
	{
		if(VisibleChanged != null) 
		{
			VisibleChanged(sender, args);
		}
	}
	#endregion

	#region ProxyBinding
	protected override void OnSetBinding(IVisibleBinding newBinding)
	{
		// Must be read before the base call overwrites BindingObject, otherwise the old binding
		// keeps this handler.
		var bindingObject = BindingObject;
		if(bindingObject != null)
		{
			bindingObject.VisibleChanged -= VisibleBinding_VisibleChanged;
		}
		if(newBinding != null)
		{
			newBinding.VisibleChanged += VisibleBinding_VisibleChanged;
		}
		
		base.OnSetBinding(newBinding);

		// Raised after the swap with this proxy as sender; after unbinding it reports true.
		VisibleBinding_VisibleChanged(this, new ValueChangedEventArgs<bool>(Visible));
	}
	#endregion
}
