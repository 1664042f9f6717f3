/*
 * Shows a detailed progress binding's current value, maximum and progress as text in a TextMesh,
 * refreshed whenever the binding reports a progress change.
 */
using UnityEngine;

public class DetailedProgressTextControlComponent : BaseGUIModelBasedControlComponent {

	public TextMesh textMesh;
	/// <summary>
	/// The format receives current, max and progress as arguments 0, 1 and 2; with the default
	/// format, 3.4, 10 and 0.34 give "3/10 =&gt; 0.34".
	/// </summary>
	public string textFormat = "{0:0}/{1:0} => {2}";

	public IDetailedProgressBinding DetailedProgressBinding { get; set; }
	
	protected override void OnStart() {
		base.OnStart();

		if( textMesh == null ) {
			throw new System.NullReferenceException( "textMesh" );
		}
		
		DetailedProgressBinding = GUIModel.GetBinding< IDetailedProgressBinding >();
		DetailedProgressBinding.ProgressChanged += DetailedProgressBinding_ProgressChanged;
		SetTextForValues(DetailedProgressBinding.CurrentValue, DetailedProgressBinding.MaxValue, DetailedProgressBinding.Progress);
	}

	private void DetailedProgressBinding_ProgressChanged( object sender, ValueChangedEventArgs< float > args ) {
		// Reads all three values from the binding rather than from args, which carries only one
		// float.
		SetTextForValues(DetailedProgressBinding.CurrentValue, DetailedProgressBinding.MaxValue, DetailedProgressBinding.Progress);
	}

	private void SetTextForValues(float currentValue, float maxValue, float progress) {		
		textMesh.text = string.Format( textFormat, currentValue, maxValue, progress);
	}

	private void OnDestroy() {
		if ( DetailedProgressBinding != null ) {
			DetailedProgressBinding.ProgressChanged -= DetailedProgressBinding_ProgressChanged;
		}
	}
	
}
