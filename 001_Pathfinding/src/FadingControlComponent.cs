/*
 * Shows or hides a referenced ShowHideComponent according to the model's on/off binding, at Start
 * and again on every change.
 */
using UnityEngine;

public class FadingControlComponent : BaseGUIModelBasedControlComponent {

	public ShowHideComponent showHideComponent;	

	private IOnOffBinding OnOffBinding { get; set; }
	
	protected override void OnStart() {
		base.OnStart();
		
		if( showHideComponent == null ) {
			throw new System.NullReferenceException( "showHideComponent" );
		}
		
        OnOffBinding = this.GUIModel.SafeGetBinding< IOnOffBinding >();
        OnOffBinding.IsOnChanged += this.OnOffBinding_IsOnChanged;
        // Applies the current state right away, because IsOnChanged only fires on later changes.
        SetVisibility( OnOffBinding.IsOn );
	}

	private void OnOffBinding_IsOnChanged( object sender, ValueChangedEventArgs< bool > args ) {
		SetVisibility( args.Value );
	}
	
	private void SetVisibility( bool visibility ) {
		if( visibility ) {
			showHideComponent.Show();
		} else {
			showHideComponent.Hide();
		}
	}
	
}
