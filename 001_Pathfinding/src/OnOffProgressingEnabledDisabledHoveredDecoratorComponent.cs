/*
 * Adds a progress state, read from the GUI model's progress binding, to the on/off material
 * selection. While progress lies in [0, 1), the progressing set is used and its instance receives
 * the value as a shader float. Otherwise disabled, hovered and enabled are chosen as usual. Awake
 * fills empty slots from the enabled set, or from the hover set for progressing-hover. Start
 * subscribes to control, on/off and progress events, each of which re-runs the selection.
 */
using System;
using UnityEngine;

public class OnOffProgressingEnabledDisabledHoveredDecoratorComponent : MonoBehaviour
{
    public OnOffMaterial onEnabledMaterials;
    public OnOffMaterial onHoverMaterials;
    public OnOffMaterial onDisabledMaterials;
    public OnOffMaterial onProgressingMaterials;
    public OnOffMaterial onProgressingHoverMaterials;
    /// <summary>
    /// Name of the float shader property that receives the progress value.
    /// </summary>
    public string progressPropertyName = "_Progress";

    private IOnOffBinding OnOffBinding { get; set; }
    private IProgressBinding ProgressBinding { get; set; }
    private IControl Control { get; set; }
    private GUIModel GUIModel { get; set; }

    private void Awake()
    {
        if (!onEnabledMaterials.Check())
        {
            throw new GameException("onEnabledMaterials has to have both materials set");
        }
        // The hover set is filled before the progressing-hover set borrows from it. For example, a
        // hover set with only on assigned passes the enabled set's off on to progressing-hover.
        onHoverMaterials.SetFallbackMaterials(onEnabledMaterials.on, onEnabledMaterials.off);
        onDisabledMaterials.SetFallbackMaterials(onEnabledMaterials.on, onEnabledMaterials.off);
        onProgressingMaterials.SetFallbackMaterials(onEnabledMaterials.on, onEnabledMaterials.off);
        onProgressingHoverMaterials.SetFallbackMaterials(onHoverMaterials.on, onHoverMaterials.off);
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

        ProgressBinding = GUIModel.GetBinding<IProgressBinding>();

        if (ProgressBinding != null)
        {
            ProgressBinding.ProgressChanged += ProgressChanged;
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

    private void ProgressChanged(object sender, ValueChangedEventArgs<float> args)
    {
        UpdateMaterial();
    }
    
    private void UpdateMaterial()
    {
        // Unity treats a destroyed component as null, so events after destruction return early.
        if(this == null)
        {
            return;
        }

        // Without an on/off binding the off variant is used, and without a progress binding the
        // progress counts as finished.
        var isOn = OnOffBinding != null && OnOffBinding.IsOn;
        var progress = ProgressBinding != null ? ProgressBinding.Progress : 1;
        var isEnabled = Control.Enabled;
        var isHovered = Control.IsHovered;

        // Progress outside 0 to 1, or exactly 1, means nothing is in progress, and the normal
        // state logic applies.
        if (progress >= 0 && progress < 1)
        {
            // The progressing branch ignores the enabled flag, so a disabled control mid-progress
            // still shows the progressing set. For example, progress 0.4 while hovered and on
            // picks onProgressingHoverMaterials.on.
            Material material;

            if(isHovered)
            {
                material = onProgressingHoverMaterials.GetMaterial(isOn);
            }
            else
            {
                material = onProgressingMaterials.GetMaterial(isOn);
            }

            renderer.sharedMaterial = material;

            // Reading renderer.material gives this renderer its own copy, so the shared asset is
            // untouched.
            renderer.material.SetFloat(progressPropertyName, progress);

            return;
        }

        // From here the order matches the plain on/off decorator: disabled, then hovered, then
        // enabled.
        if(!isEnabled)
        {
            renderer.sharedMaterial = onDisabledMaterials.GetMaterial(isOn);
            return;
        }

        if(isHovered)
        {
            renderer.sharedMaterial = onHoverMaterials.GetMaterial(isOn);
            return;
        }
        
        renderer.sharedMaterial = onEnabledMaterials.GetMaterial(isOn);
    }
}
