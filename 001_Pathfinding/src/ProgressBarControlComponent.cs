/*
 * Writes the model's progress into a float property of the progress bar renderer's shared
 * material, once at Start and on every progress change.
 */
using UnityEngine;


public class ProgressBarControlComponent : BaseGUIModelBasedControlComponent {

	public GameObject progressBar;
	
	/// <summary>
	/// Name of the shader property that receives the progress value.
	/// </summary>
	public string propertyName = "_Progress";

	public IProgressBinding ProgressBinding { get; set; }		
		
	private Renderer ProgressBarRenderer { get; set; }

	protected override void OnStart() {
		base.OnStart();
	
		if( progressBar == null ) {
			throw new System.NullReferenceException( "progressBar" );
		}
		ProgressBarRenderer = ObjectUtils.SafeGetComponent< Renderer >( progressBar );

        ProgressBinding = this.GUIModel.GetBinding<IProgressBinding>();
		ProgressBinding.ProgressChanged += this.ProgressBinding_ProgressChanged;
		SetProgress( ProgressBinding.Progress );

	}

	private void ProgressBinding_ProgressChanged( object sender, ValueChangedEventArgs< float > args ) {
		SetProgress( args.Value );
	}
	
	private void SetProgress( float progress ) {
		// Sets the property on the shared material, so every renderer sharing that material shows
		// the same progress.
		ProgressBarRenderer.sharedMaterial.SetFloat( propertyName, progress );
	}
	
	private void OnDestroy() {
		if ( ProgressBinding != null ) {
			ProgressBinding.ProgressChanged -= this.ProgressBinding_ProgressChanged;
		}
	}

}
