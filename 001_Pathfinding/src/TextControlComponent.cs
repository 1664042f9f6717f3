/*
 * Shows the model's text binding in this object's TextMesh. It can also rescale the character size
 * so that the text's measured width approaches scaleToWidth.
 */
using UnityEngine;

public class TextControlComponent : BaseGUIModelBasedControlComponent {

	private TextMesh TextMesh { get; set; }	
	private TextMeshSize TextMeshSize { get; set; }

	private float BaseCharacterSize { get; set; }

	public bool upScale = false;
	public bool downScale = false;
	public float scaleToWidth = 1f;		

	public ITextBinding TextBinding { get; set; }

	protected override void OnAwake() {
		base.OnAwake();

		TextMesh = ObjectUtils.SafeGetComponent< TextMesh >( gameObject );
		// Stored once, so each rescale starts from the original size instead of compounding
		// earlier scales.
		BaseCharacterSize = TextMesh.characterSize;
				
		TextMeshSize = new TextMeshSize( TextMesh );
	}

	protected override void OnStart() {
		base.OnStart();
		
		TextBinding = GUIModel.GetBinding< ITextBinding >();
		TextBinding.TextChanged += this.TextBinding_TextChanged;
		SetText( TextBinding.Text );
	}

	private void TextBinding_TextChanged( object sender, ValueChangedEventArgs< string > args ) {
		SetText( args.Value );
	}
	
	private void SetText( string newtext ) {
		
		if( upScale || downScale) {
			// Reset before the text is set, so the width below is measured at the base size.
			TextMesh.characterSize = this.BaseCharacterSize;
		}
		
		TextMesh.text = newtext;
	
		if( upScale || downScale ) {
			float textWidth = TextMeshSize.Width;
			
			// Zero-width text, such as an empty string, skips scaling, which avoids dividing by
			// zero.
			if( textWidth != 0 )
			{
				// Example: a target of 1 and a width of 2 give 0.5, which is kept only with
				// downScale; a width of 0.5 gives 2, which is kept only with upScale.
				float scaleRatio = scaleToWidth / textWidth;
				
				if( !upScale ) {
					if( scaleRatio > 1 ) {
						scaleRatio = 1;
					}				
				}
				
				if( !downScale ) {
					if( scaleRatio < 1 ) {
						scaleRatio = 1;
					}		
				}
				
				TextMesh.characterSize *= scaleRatio;				
				
			}
			
		}	
		
	}

	private void OnDestroy() {
		if ( TextBinding != null ) {
			TextBinding.TextChanged -= this.TextBinding_TextChanged;
		}
	}

}
