/*
 * Adds an upgraded overlay material to the renderer while the GUI model's upgraded binding is
 * true, and removes it otherwise. Awake requires the overlay. Start finds the binding and
 * subscribes to it if present, and every update rebuilds the material list from the current value.
 */
using System;
using UnityEngine;

public class UpgradeCompletedControlDecoratorComponent : MonoBehaviour
{
    public Material onUpgradedMaterial;

    private IControl Control { get; set; }

    private GUIModel GUIModel { get; set; }

    private IUpgradedBinding UpgradedBinding { get; set; }

    private void Awake()
    {
        if (onUpgradedMaterial == null)
        {
            throw new NullReferenceException("onUpgradedMaterial");
        }

        Control = gameObject.GetSafeComponent<ControlComponent>();
    }

    void Start()
    {
        var GUIModelProvider = gameObject.GetSafeComponent<IGUIModelProviderComponent>();
        GUIModel = GUIModelProvider.GetGUIModel();

        UpgradedBinding = GUIModel.GetBinding<IUpgradedBinding>();

        if (UpgradedBinding != null)
        {
            UpgradedBinding.UpgradedChanged += UpgradedBinding_UpgradedChanged;
        }

        UpdateMaterials();
    }

    private void UpgradedBinding_UpgradedChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        UpdateMaterials();
    }

    private void UpdateMaterials()
    {
        // A destroyed component compares equal to null in Unity, so late events are ignored.
        if(this == null)
        {
            return;
        }

        var materials = renderer.sharedMaterials;

        // Removing the overlay before re-adding it keeps updates from stacking copies.
        materials = materials.RemoveAll(onUpgradedMaterial);

        if (UpgradedBinding != null)
        {
            if(UpgradedBinding.Upgraded)
            {
                materials = materials.PushLast(onUpgradedMaterial);
            }
        }

        renderer.sharedMaterials = materials;
    }
}
