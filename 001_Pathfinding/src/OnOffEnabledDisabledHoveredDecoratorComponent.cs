/*
 * Picks a renderer's shared material from three state sets, each with an on and an off variant
 * chosen by the GUI model's on/off binding. Disabled wins over hovered, and hovered wins over
 * enabled, whatever the on/off value. Awake requires both enabled materials and lets the hover and
 * disabled sets borrow them for empty slots. Start subscribes to the control's hover and enabled
 * events and to the binding's change event, and all three re-run the same selection.
 */
using System;
using UnityEngine;

public class OnOffEnabledDisabledHoveredDecoratorComponent : MonoBehaviour
{
    public OnOffMaterial onEnabledMaterials;
    public OnOffMaterial onHoverMaterials;
    public OnOffMaterial onDisabledMaterials;

    private IOnOffBinding OnOffBinding { get; set; }
    private IControl Control { get; set; }
    private GUIModel GUIModel { get; set; }

    private void Awake()
    {
        // This check comes first because SetFallbackMaterials below throws when given a null
        // fallback.
        if (!onEnabledMaterials.Check())
        {
            throw new GameException("onEnabledMaterials has to have both materials set");
        }

        onHoverMaterials.SetFallbackMaterials(onEnabledMaterials.on, onEnabledMaterials.off);
        onDisabledMaterials.SetFallbackMaterials(onEnabledMaterials.on, onEnabledMaterials.off);
        Control = gameObject.GetSafeComponent<ControlComponent>();
    }

    void Start()
    {
        Control.OnIsHoveredChanged += ControlHoveredChanged;
        Control.OnEnabledChanged += ControlEnabledChanged;

        var GUIModelProvider = gameObject.GetSafeComponent<IGUIModelProviderComponent>();
        GUIModel = GUIModelProvider.GetGUIModel();

        OnOffBinding = GUIModel.GetBinding<IOnOffBinding>();

        if (OnOffBinding != null)
        {
            OnOffBinding.IsOnChanged += IsOnChanged;
        }

        UpdateMaterial();
    }

    private void ControlHoveredChanged(object sender, OnIsHoveredChangedControlEventArgs args)
    {
        UpdateMaterial();
    }

    private void ControlEnabledChanged(object sender, OnEnabledChangedControlEventArgs args)
    {
        UpdateMaterial();
    }

    private void IsOnChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        UpdateMaterial();
    }

    private void UpdateMaterial()
    {
        // A destroyed component compares equal to null in Unity, so events that arrive after
        // destruction are ignored.
        if (this == null)
        {
            return;
        }

        // When Start found no binding, the off variant is used.
        var isOn = OnOffBinding != null && OnOffBinding.IsOn;
        var isEnabled = Control.Enabled;
        var isHovered = Control.IsHovered;

        if (!isEnabled)
        {
            renderer.sharedMaterial = onDisabledMaterials.GetMaterial(isOn);
            return;
        }

        if (isHovered)
        {
            renderer.sharedMaterial = onHoverMaterials.GetMaterial(isOn);
            return;
        }
        
        renderer.sharedMaterial = onEnabledMaterials.GetMaterial(isOn);
    }
}

/// <summary>
/// Inspector-editable pair of materials for the on and off variants of one visual state.
/// </summary>
[Serializable]
public class OnOffMaterial
{
    public Material on;
    public Material off;

    /// <summary>
    /// Fills only the empty slots, so materials set in the inspector are kept. For example, a set
    /// with only on assigned keeps its on and takes the fallback off. Both fallbacks must be
    /// non-null even when no slot needs them.
    /// </summary>
    public void SetFallbackMaterials(Material on, Material off)
    {
        if (on == null)
        {
            throw new ArgumentNullException("on");
        }

        if (off == null)
        {
            throw new ArgumentNullException("off");
        }

        if (this.on == null)
        {
            this.on = on;
        }

        if (this.off == null)
        {
            this.off = off;
        }
    }

    public bool Check()
    {
        return !(on == null || off == null);
    }

    public Material GetMaterial(bool isOn)
    {
        return isOn ? on : off;
    }
}
