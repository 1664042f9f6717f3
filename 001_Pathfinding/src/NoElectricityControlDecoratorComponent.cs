/*
 * Appends a no-electricity overlay material to the renderer while the GUI model's electricity
 * binding reports no power, and takes it off when power returns. Awake requires the overlay. Start
 * looks up the binding and subscribes to its change event, and each update rebuilds the material
 * list from the current value.
 */
using System;
using UnityEngine;

public class NoElectricityControlDecoratorComponent : MonoBehaviour
{
    public Material onNoElectircityMaterial;

    private IControl Control { get; set; }

    private GUIModel GUIModel { get; set; }
    private IElectricityPresenceBinding ElectricityPresenceBinding { get; set; }

    private void Awake()
    {
        if (onNoElectircityMaterial == null)
        {
            throw new NullReferenceException("onNoElectircityMaterial");
        }

        Control = gameObject.GetSafeComponent<ControlComponent>();
    }

    void Start()
    {
        var GUIModelProvider = gameObject.GetSafeComponent<IGUIModelProviderComponent>();
        GUIModel = GUIModelProvider.GetGUIModel();

        ElectricityPresenceBinding = GUIModel.GetBinding<IElectricityPresenceBinding>();

        // A model without this binding is allowed: no subscription is made and the overlay is
        // never added.
        if (ElectricityPresenceBinding != null)
        {
            ElectricityPresenceBinding.IsPresentChanged += Electricity_IsPresentChanged;
        }

        UpdateMaterials();
    }

    private void Electricity_IsPresentChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        UpdateMaterials();
    }

    private void UpdateMaterials()
    {
        var materials = renderer.sharedMaterials;

        // Removing the overlay first keeps repeated updates from stacking copies of it.
        materials = materials.RemoveAll(onNoElectircityMaterial);

        if (ElectricityPresenceBinding != null)
        {
            if (!ElectricityPresenceBinding.IsPresent)
            {
                materials = materials.PushLast(onNoElectircityMaterial);
            }
        }

        renderer.sharedMaterials = materials;
    }
}
