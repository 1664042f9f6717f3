/*
 * Shows the sibling control only while its proxy model is bound and that model's visible binding
 * reports visible. The component listens to both the bound-state change and the visibility change,
 * and applies the current state once at Start.
 */
using UnityEngine;
using System;

public class ProxyGUIModelControlVisibilityComponent : MonoBehaviour 
{
    private IControl Control { get; set; }
    private ProxyGUIModel ProxyGuiModel { get; set; }

	private void Start()
	{
	    Control = gameObject.SafeGetComponent<ControlComponent>();
	    ProxyGuiModel = gameObject.SafeGetComponent<ProxyGUIModelComponent>().ProxyGUIModel;

	    ProxyGuiModel.IsBindedChanged += ProxyGUIModel_IsBindedChanged;
	    ProxyGuiModel.GetBinding<IVisibleBinding>().VisibleChanged += ProxyGUIModel_IsBindedChanged;
	    ProxyGUIModel_IsBindedChanged(ProxyGuiModel, EventArgs.Empty);
	}

    void ProxyGUIModel_IsBindedChanged(object sender, EventArgs args)
    {
        IVisibleBinding visibleBind = ProxyGuiModel.GetBinding<IVisibleBinding>();
	    // Both flags must be true for the control to be visible.
	    Control.Visible = ProxyGuiModel.IsBinded & visibleBind.Visible;
    }
}
