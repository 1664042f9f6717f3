using System;
using UnityEngine;


/// <summary>
/// Class implementing IMaterialBinding that passes all method invocations to the binding that is contained by it as a property.
/// </summary>
public class ProxyMaterialBinding : ProxyBinding<IMaterialBinding>, IMaterialBinding
{
    /// <summary>
    /// Creates ProxyMaterialBinding with no binding.
    /// </summary>
    public ProxyMaterialBinding()
    {
    }

    /// <summary>
    /// Creates ProxyMaterialBinding with the specified binding.
    /// </summary>
    public ProxyMaterialBinding(IMaterialBinding materialBinding) : base(materialBinding)
    {
    }
    
    /// <summary>
    /// Invoked when the material has been changed.
    /// </summary>
    public event EventHandler<ValueChangedEventArgs<Material>> MaterialChanged;

    /// <summary>
    /// The current material.
    /// </summary>
    public Material Material
    {
        get
        {
            // Returns null while no binding is set.
            return this.BindingObject != null ? this.BindingObject.Material : null;
        }
    }

    /// <summary>
    /// Invoked when MaterialBinding's material has changed.
    /// </summary>
    private void MaterialBinding_MaterialChanged(object sender, ValueChangedEventArgs<Material> args)
    {
        if (MaterialChanged != null)
        {
            MaterialChanged(sender, args);
        }
    }

    /// <summary>
    /// Called right before the new binding value is set into this proxy; the old binding is not erased permanently yet.
    /// </summary>
    protected override void OnSetBinding(IMaterialBinding newBinding)
    {
        IMaterialBinding oldBinding = this.BindingObject;
        if (oldBinding != null)
        {
            oldBinding.MaterialChanged -= MaterialBinding_MaterialChanged;
        }

        if (newBinding != null)
        {
            newBinding.MaterialChanged += MaterialBinding_MaterialChanged;
        }

        // After base, Material reads from the new binding. Propagation reads it, so setting a null
        // binding propagates a null material.
        base.OnSetBinding(newBinding);
        
        //Propagate initial values
        this.MaterialBinding_MaterialChanged(this, new ValueChangedEventArgs<Material>(this.Material));
    }
}
