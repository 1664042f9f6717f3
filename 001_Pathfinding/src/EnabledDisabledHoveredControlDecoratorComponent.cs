/*
 * Swaps a renderer's shared material to show a control's state: disabled wins over hovered, and
 * hovered wins over enabled. Awake fills in any unassigned material and finds the control. Start
 * subscribes to the control's hover and enabled events, and each event recomputes the material
 * from both flags.
 */
using UnityEngine;

public class EnabledDisabledHoveredControlDecoratorComponent : MonoBehaviour
{
    public Material onEnabledMaterial;
    public Material onHoverMaterial;
    public Material onDisabledMaterial;

    private IControl Control { get; set; }

    /// <summary>
    /// An unassigned slot takes the renderer's current material, so that state looks the same as
    /// before.
    /// </summary>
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

    private void UpdateMaterial()
    {
        // Unity reports a destroyed component as equal to null, so a control event that arrives
        // after destruction does nothing.
        if (this == null)
        {
            return;
        }

        var isEnabled = Control.Enabled;
        var isHovered = Control.IsHovered;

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
