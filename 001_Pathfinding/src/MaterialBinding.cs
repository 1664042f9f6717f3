using System;
using UnityEngine;


/// <summary>
/// An implementation of IMaterialBinding interface.
/// A binding to a material that can be used to hold a reference to a material.
/// </summary>
public class MaterialBinding : IMaterialBinding
{
	/// <summary>
	/// Invoked when the material changed.
	/// </summary>
	public event EventHandler<ValueChangedEventArgs<Material>> MaterialChanged;
	
	/// <summary>
	/// The current material.
	/// </summary>
	public Material Material 
	{
		get
		{
			return material;
		}

		set 
		{
			// Unity's == on Material treats a destroyed material as null.
			if (value == material) {
				return;
			}
			
			material = value;
			
			if (MaterialChanged != null) 
			{
				MaterialChanged (this, new ValueChangedEventArgs<Material> (material));
			}
		}
	}
	private Material material;
}
