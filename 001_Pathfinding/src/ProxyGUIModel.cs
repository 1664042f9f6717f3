/*
 * Presents whichever GUIModel is assigned to CurrentGUIModel through a fixed set of thirteen proxy
 * bindings created once in the constructor. Assigning a different model first unbinds every proxy.
 * Then, for each proxy, it asks the new model for a binding of the proxy's wrapped type and binds
 * it when one exists. Proxies with no match stay unbound and report their fallback values.
 * IsBinded reflects only whether a model is assigned, not how many proxies matched.
 */
using System;

public class ProxyGUIModel : GUIModel
{
	private GUIModel currentGUIModel;

	public ProxyGUIModel()
	{
		Bindings.Add(new ProxyActionBinding());
		Bindings.Add(new ProxyEnabledBinding());
		Bindings.Add(new ProxyVisibleBinding());
		Bindings.Add(new ProxyHoveredBinding());
		Bindings.Add(new ProxyTextBinding());
		Bindings.Add(new ProxyProgressBinding());
		Bindings.Add(new ProxyDetailedProgressBinding());
		Bindings.Add(new ProxyUpgradedBinding());
		Bindings.Add(new ProxyOnOffBinding());
		Bindings.Add(new ProxyMaterialBinding());
		Bindings.Add(new ProxyToolTipDataBinding());
		Bindings.Add(new ProxyElectricityPresenceBinding());
		Bindings.Add(new ProxyTransporterCargoBinding());
	}

	public GUIModel CurrentGUIModel
	{
		get
		{
			return currentGUIModel;
		}
		set
		{
			if(currentGUIModel == value)
			{
				return;
			}
			currentGUIModel = value;
			UpdateGUIModel();
		}
	}

	private bool isBinded = false;
	public bool IsBinded
	{
		get
		{
			return isBinded;
		}
		set
		{
			if(isBinded == value)
			{
				return;
			}
			isBinded = value;
			if(IsBindedChanged != null)
			{
				IsBindedChanged(this, EventArgs.Empty);
			}
		}
	}
	public event EventHandler IsBindedChanged;

	private void UpdateGUIModel()
	{
		// Clearing first stops a proxy from still forwarding the old model's binding when the new
		// model has none of that type.
		ClearProxyBindings();
		if(currentGUIModel != null)
		{
			int count = Bindings.Count;
			for(int i = 0; i < count; ++i)
			{
				var proxyBinding = Bindings[i] as IProxyBinding;
				if(proxyBinding == null)
				{
					continue;
				}

				var type = proxyBinding.GetBindingObjectType();
				var binding = currentGUIModel.GetBinding(type);
				if(binding != null)
				{
					proxyBinding.SetBinding(binding);
				}
			}
			IsBinded = true;
		}
		else
		{
			IsBinded = false;
		}
	}
	private void ClearProxyBindings()
	{
		int count = Bindings.Count;
		for(int i = 0; i < count; ++i)
		{
			var proxyBinding = Bindings[i] as IProxyBinding;
			if(proxyBinding == null)
			{
				continue;
			}
			
			proxyBinding.SetBinding(null);
		}
	}
}
