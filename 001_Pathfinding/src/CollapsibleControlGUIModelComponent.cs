/*
 * Adds an on/off binding to the base control model after it is registered; the binding starts on
 * unless initiallyCollapsed is set.
 */
using UnityEngine;

public class CollapsibleControlGUIModelComponent : BaseControlGUIModelComponent 
{
	public bool initiallyCollapsed = false;

    protected override void  OnAwake()
    {
	    // Runs first so the model exists before GetGUIModel is read.
	    base.OnAwake();
	    GUIModel guiModel = GetGUIModel();
	    OnOffBinding onOffBinding = new OnOffBinding();
	    onOffBinding.IsOn = !initiallyCollapsed;
	    guiModel.Bindings.Add(onOffBinding);
    }
}
