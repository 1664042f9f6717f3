/*
 * After the base control model is created and registered, attaches a new MaterialBinding to it and
 * keeps a reference to the binding.
 */
using UnityEngine;

public class MaterialControlGUIModelComponent : BaseControlGUIModelComponent 
{
    private MaterialBinding MaterialBinding { set; get; }

    protected override void  OnAwake()
    {
		base.OnAwake();
        MaterialBinding = new MaterialBinding();
	    GetGUIModel().Bindings.Add(MaterialBinding);
    }
}
