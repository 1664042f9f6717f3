/*
 * A control whose renderer uses one progressing material; SetProgress writes a float shader
 * property into that material.
 */
using UnityEngine;

public class ProgressCoverControlComponent : ControlComponent {

	public Material onProgressingMaterial;

	public string progressPropertyName = "_Progress";

	protected override void OnAwake() {
		base.OnAwake();
		
		if ( onProgressingMaterial == null ) {
			// renderer.material returns a per-renderer instance, which then becomes the shared
			// material below.
			onProgressingMaterial = renderer.material;
		}
		
		renderer.sharedMaterial = this.onProgressingMaterial;
	}
	
	public void SetProgress( float progress ) {
		onProgressingMaterial.SetFloat( progressPropertyName, progress);
	}
}
