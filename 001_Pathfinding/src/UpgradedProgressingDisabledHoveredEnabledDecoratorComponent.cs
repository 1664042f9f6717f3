/*
 * Chooses the renderer's material from the control's state, in this order of priority: upgraded,
 * in progress, disabled, hovered, enabled. The component listens to the control's hover and
 * enabled changes and to the model's optional progress and upgraded bindings. Any of these
 * recomputes the material. Unassigned state materials fall back to the renderer's material at
 * Awake. The upgraded material has no fallback.
 */
using System;
using UnityEngine;

public class UpgradedProgressingDisabledHoveredEnabledDecoratorComponent : MonoBehaviour
{
    public Material onUpgradedMaterial;
    public Material onProgressingMaterial;
    public Material onEnabledMaterial;
    public Material onHoverMaterial;
    public Material onDisabledMaterial;
    /// <summary>
    /// Shader float that receives the progress value while the progressing material is shown.
    /// </summary>
    public string progressPropertyName = "_Progress";
    /// <summary>
    /// When true, an upgraded control keeps the enabled material and adds onUpgradedMaterial as an
    /// extra layer. When false, the upgraded material replaces the enabled one.
    /// </summary>
    public bool upgradedAsLayerToEnabled = true;

    private IControl Control { get; set; }
    private IUpgradedBinding UpgradedBinding { get; set; }
    private GUIModel GUIModel { get; set; }
    private IProgressBinding ProgressBinding { get; set; }

    private void Awake()
    {
        // Reading renderer.material gives the renderer its own material instance, which then
        // serves every state left unassigned here.
        if (onProgressingMaterial == null)
            onProgressingMaterial = renderer.material;

        if (onEnabledMaterial == null)
            onEnabledMaterial = renderer.material;

        if (onHoverMaterial == null)
            onHoverMaterial = renderer.material;

        if (onDisabledMaterial == null)
            onDisabledMaterial = renderer.material;

        ControlComponent control = gameObject.GetSafeComponent<ControlComponent>();
        Control = control;
    }

    private void Start()
    {
        // Subscribed in Start, after the Awake calls in which the GUI model is created and
        // registered.
        Control.OnIsHoveredChanged += ControlHoveredChanged;
        Control.OnEnabledChanged += ControlEnabledChanged;

        IGUIModelProviderComponent provider = gameObject.GetSafeComponent<IGUIModelProviderComponent>();
        GUIModel = provider.GetGUIModel();

        // Both bindings are optional. A missing progress binding counts as finished (1.0), and a
        // missing upgraded binding counts as not upgraded.
        ProgressBinding = GUIModel.GetBinding<IProgressBinding>();
        if(ProgressBinding != null)
            ProgressBinding.ProgressChanged += ProgressChanged;

        UpgradedBinding = GUIModel.GetBinding<IUpgradedBinding>();
        if (UpgradedBinding != null)
            UpgradedBinding.UpgradedChanged += UpgradedChanged;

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

    private void ProgressChanged(object sender, ValueChangedEventArgs<float> args)
    {
        UpdateMaterial();
    }

    private void UpgradedChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        UpdateMaterial();
    }

    private void UpdateMaterial()
    {
        // Unity's overloaded equality makes this true once the component is destroyed, so a late
        // event from a binding does not touch a destroyed renderer.
        if (this == null)
            return;

        // Below upgraded, the order is: progress in [0,1), then disabled, then hovered, then
        // enabled. Disabled and hovered are assigned through renderer.material, and enabled
        // through sharedMaterial.
        float progress = ProgressBinding != null ? ProgressBinding.Progress : 1.0f;
        bool enabled = Control.Enabled;
        bool hovered = Control.IsHovered;
        bool upgraded = UpgradedBinding == null ? false : UpgradedBinding.Upgraded;

        // The upgraded layer is stripped first so that each update starts from a material list
        // without it. The array is assigned back because sharedMaterials is read and written as a
        // whole array.
        Material[] materials = renderer.sharedMaterials;
        materials = materials.RemoveAll(onUpgradedMaterial);
        renderer.sharedMaterials = materials;

        if (upgraded)
        {
            if (upgradedAsLayerToEnabled)
            {
                // Setting sharedMaterial replaces the first slot, and the upgraded material is
                // then appended, giving for example [enabled, upgraded].
                renderer.sharedMaterial = onEnabledMaterial;
                materials = renderer.sharedMaterials;
                materials = materials.PushLast(onUpgradedMaterial);
                renderer.sharedMaterials = materials;
            }
            else
            {
                renderer.sharedMaterial = onUpgradedMaterial;
            }
            // Upgraded takes priority over progress, disabled and hover.
            return;
        }

        // A progress of exactly 1.0 counts as finished, so with no progress binding
        // (progress 1) the disabled, hovered and enabled states apply.
        if (progress >= 0.0f && progress < 1.0f)
        {
             // A progress of, for example, 0.4 shows the progressing material and writes 0.4 into
             // progressPropertyName. A negative progress skips this branch.
             renderer.sharedMaterial = onProgressingMaterial;

            // Reading renderer.material gives this renderer its own copy, so the shared asset is
            // untouched.
            renderer.material.SetFloat(progressPropertyName, progress);
        }

        else if (!enabled)
             renderer.material = onDisabledMaterial;

        else if (hovered)
            renderer.material = onHoverMaterial;

        else
            renderer.sharedMaterial = onEnabledMaterial;
    }
}
