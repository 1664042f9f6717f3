/*
 * Shows the material held by the model's material binding on a renderer, which defaults to this
 * GameObject's renderer. The renderer is hidden while the material is null.
 */
using UnityEngine;

public class MaterialBasedControlComponent : BaseGUIModelBasedControlComponent {

	public Renderer targetRenderer;

	private IMaterialBinding MaterialBinding { get; set; }

	protected override void OnAwake() {		
		
		base.OnAwake();

		if( targetRenderer == null ) {
			targetRenderer = renderer;
		}
		
		if( targetRenderer == null ) {
			throw new System.NullReferenceException( "targetRenderer" );
		}
	}

	protected override void OnStart() {
		base.OnStart();

		MaterialBinding = GetGUIModel().GetBinding< IMaterialBinding >();
		MaterialBinding.MaterialChanged += this.MaterialBinding_MaterialChanged;
		UpdateRenderer();
	}

	private void MaterialBinding_MaterialChanged( object sender, ValueChangedEventArgs< Material > args ) {
		UpdateRenderer();
	}

	private void UpdateRenderer() {
		
		Material material = MaterialBinding.Material;

		// sharedMaterial assigns the material itself rather than a copy, so edits to it affect
		// every renderer that uses it.
		targetRenderer.sharedMaterial = material;
		// A null material disables the renderer instead of drawing it without a material.
		targetRenderer.enabled = material != null;
	}

}
