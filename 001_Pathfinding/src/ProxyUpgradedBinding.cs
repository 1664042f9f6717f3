/*
 * Proxy for an upgraded-flag binding; it reports true while unbound and relays UpgradedChanged
 * from the bound object with the original sender.
 */
using UnityEngine;

public class ProxyUpgradedBinding : ProxyBinding<IUpgradedBinding>, IUpgradedBinding
{
	public ProxyUpgradedBinding()
		: base()
	{
		// NO OP
	}
	public ProxyUpgradedBinding(IUpgradedBinding upgradedBinding)
		: base(upgradedBinding)
	{
		// NO OP
	}

	#region IUpgradedBinding implementation
	public event System.EventHandler<ValueChangedEventArgs<bool>> UpgradedChanged;

	public bool Upgraded
	{
		get
		{
			if(BindingObject == null)
			{
				return true;
			}
			return BindingObject.Upgraded;
		}
	}

	void UpgradedBinding_UpgradedChanged(object sender, ValueChangedEventArgs<bool> args)
	{
		if(UpgradedChanged != null) 
		{
			UpgradedChanged(sender, args);
		}
	}
	#endregion

	#region ProxyBinding
	protected override void OnSetBinding(IUpgradedBinding newBinding)
	{
		// Fetched before the base call, which overwrites BindingObject, so the handler comes off
		// the old binding.
		var bindingObject = BindingObject;
		if(bindingObject != null)
		{
			bindingObject.UpgradedChanged -= UpgradedBinding_UpgradedChanged;
		}
		if(newBinding != null)
		{
			newBinding.UpgradedChanged += UpgradedBinding_UpgradedChanged;
		}
		
		base.OnSetBinding(newBinding);

		// Fired on every rebind; after clearing, listeners receive true, the unbound fallback.
		UpgradedBinding_UpgradedChanged(this, new ValueChangedEventArgs<bool>(Upgraded));
	}
	#endregion
}
