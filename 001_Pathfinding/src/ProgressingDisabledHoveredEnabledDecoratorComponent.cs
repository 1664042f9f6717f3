/*
 * Chooses a renderer's material from four single materials, with a progress state ranked ahead of
 * disabled, hovered and enabled. Progress comes from an optional binding on the GUI model. While
 * it lies in [0, 1), the progressing material is shown and the value is pushed into its shader
 * property. Awake fills unassigned slots from the renderer and finds the control. Start subscribes
 * to hover, enabled and progress changes, each of which reapplies the choice.
 */
using System;
using UnityEngine;

public class ProgressingDisabledHoveredEnabledDecoratorComponent : MonoBehaviour
{ 
    public Material onProgressingMaterial;
    public Material onEnabledMaterial;
    public Material onHoverMaterial;
    public Material onDisabledMaterial;
    public string progressPropertyName = "_Progress";

    private IControl Control { get; set; }

    private GUIModel GUIModel { get; set; }

    private IProgressBinding ProgressBinding { get; set; }

    private void Awake()
    {
        // Reading renderer.material makes the renderer use its own copy, so empty slots get that
        // per-renderer instance rather than the shared asset.
        if (onProgressingMaterial == null)
        {
            onProgressingMaterial = renderer.material;
        }

        if (onEnabledMaterial == null)
        {
            onEnabledMaterial = renderer.material;
        }

        if (onHoverMaterial == null)
        {
            onHoverMaterial = renderer.material;
        }

        if (onDisabledMaterial == null)
        {
            onDisabledMaterial = renderer.material;
        }

        Control = gameObject.GetSafeComponent<ControlComponent>();
    }

    void Start()
    {
        Control.OnIsHoveredChanged += ControlHoveredChanged;
        Control.OnEnabledChanged += ControlEnabledChanged;

        var GUIModelProvider = gameObject.GetSafeComponent<IGUIModelProviderComponent>();
        GUIModel = GUIModelProvider.GetGUIModel();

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

    private void ProgressChanged(object sender, ValueChangedEventArgs<float> args)
    {
        UpdateMaterial();
    }

    private void UpdateMaterial()
    {
        if (this == null)
        {
            return;
        }

        // The renderer is read once into a local and checked, since the rest of the method writes
        // to it several times. A missing renderer makes the update do nothing.
        var renderer = this.renderer;

        if (renderer == null)
        {
            return;
        }

        // A progress of exactly 1 counts as finished, so with no binding (progress 1) the
        // disabled, hovered and enabled states apply.
        var progress = ProgressBinding != null ? ProgressBinding.Progress : 1;
        var isEnabled = Control.Enabled;
        var isHovered = Control.IsHovered;

        if (progress >= 0 && progress < 1)
        {
            renderer.sharedMaterial = onProgressingMaterial;

            // Reading renderer.material gives this renderer its own copy, so the shared asset is
            // untouched.
            renderer.material.SetFloat(progressPropertyName, progress);

            return;
        }

        // Disabled and hover apply only once progress is finished or out of range. For example,
        // progress 0.5 on a disabled control still shows onProgressingMaterial.
        if (!isEnabled)
        {
            renderer.material = onDisabledMaterial;
            return;
        }

        if (isHovered)
        {
            renderer.material = onHoverMaterial;
            return;
        }

        renderer.sharedMaterial = onEnabledMaterial;
    }
}
