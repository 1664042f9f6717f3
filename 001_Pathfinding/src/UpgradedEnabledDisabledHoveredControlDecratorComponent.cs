/*
 * Picks a renderer's material from a control's state and an optional upgraded binding, with
 * upgraded ranked ahead of disabled, hovered and enabled. When upgradedAsLayerToEnabled is set, an
 * upgraded control shows the enabled material with the upgraded material added as an extra layer.
 * Otherwise the upgraded material replaces it. Awake fills unassigned state materials from the
 * renderer. Start subscribes to control and binding events, each of which reapplies the choice.
 */
using UnityEngine;

public class UpgradedEnabledDisabledHoveredControlDecratorComponent : MonoBehaviour
{
    public Material onUpgradedMaterial;
    public Material onEnabledMaterial;
    public Material onHoverMaterial;
    public Material onDisabledMaterial;

    public bool upgradedAsLayerToEnabled = true;

    private IUpgradedBinding UpgradedBinding { get; set; }
    private GUIModel GUIModel { get; set; }
    private IControl Control { get; set; }

    private void Awake()
    {   
        if (onEnabledMaterial == null)
        {
            onEnabledMaterial = renderer.sharedMaterial;
        }

        if (onHoverMaterial == null)
        {
            onHoverMaterial = renderer.sharedMaterial;
        }

        if (onDisabledMaterial == null)
        {
            onDisabledMaterial = renderer.sharedMaterial;
        }

        Control = gameObject.GetSafeComponent<ControlComponent>();
    }

    void Start()
    {
        Control.OnIsHoveredChanged += ControlHoveredChanged;
        Control.OnEnabledChanged += ControlEnabledChanged;

        var GUIModelProvider = gameObject.GetSafeComponent<IGUIModelProviderComponent>();
        GUIModel = GUIModelProvider.GetGUIModel();

        UpgradedBinding = GUIModel.GetBinding<IUpgradedBinding>();

        if (UpgradedBinding != null)
        {
            UpgradedBinding.UpgradedChanged += UpgradedChanged;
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

    private void UpgradedChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        UpdateMaterial();
    }

    private void UpdateMaterial()
    {
        if(this == null)
        {
            return;
        }

        bool isEnabled = Control.Enabled;
        bool isHovered = Control.IsHovered;
        bool isUpgraded = UpgradedBinding == null ? false : UpgradedBinding.Upgraded;

        // The overlay is stripped and written back on every call, so no layer from an earlier
        // upgraded state stays on the renderer.
        var materials = renderer.sharedMaterials;
        materials = materials.RemoveAll(onUpgradedMaterial);
        renderer.sharedMaterials = materials;

        // Upgraded is checked before the enabled flag, so a disabled or hovered upgraded control
        // still shows the upgraded look.
        if (isUpgraded)
        {
            if(upgradedAsLayerToEnabled)
            {
                renderer.sharedMaterial = onEnabledMaterial;

                // The array is read back after setting the base material so that the overlay is
                // appended to what the renderer now holds.
                materials = renderer.sharedMaterials;
                materials = materials.PushLast(onUpgradedMaterial);
                renderer.sharedMaterials = materials;
            }
            else
            {
                renderer.sharedMaterial = onUpgradedMaterial;
            }

            return;
        }

        if (!isEnabled)
        {
            renderer.sharedMaterial = onDisabledMaterial;
            return;
        }

        if (isHovered)
        {
            renderer.sharedMaterial = onHoverMaterial;
            return;
        }

        renderer.sharedMaterial = onEnabledMaterial;
    }
}
