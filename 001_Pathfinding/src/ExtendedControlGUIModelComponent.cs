/*
 * When isOnOfBinding is set, adds an on/off binding with the configured initial value to the base
 * control model. This happens after the base has created and registered that model.
 */
using UnityEngine;

public class ExtendedControlGUIModelComponent : BaseControlGUIModelComponent 
{
	public bool isOnOfBinding = false;
	public bool initialOnOffValue = false;

    protected override void  OnAwake()
    {
		base.OnAwake();
		if(isOnOfBinding)
		{
			OnOffBinding onOffBinding = new OnOffBinding();
			onOffBinding.IsOn = initialOnOffValue;
		    GetGUIModel().Bindings.Add(onOffBinding);
		}
    }
}
