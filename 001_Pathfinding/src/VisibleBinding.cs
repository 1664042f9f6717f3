/*
 * Holds a visibility flag that starts false and raises VisibleChanged only when the assigned value
 * differs from the current one.
 */
using UnityEngine;

public class VisibleBinding : IVisibleBinding {

	bool visible;

	public VisibleBinding ()
	{
		// NO OP
	}

	#region IVisibleBinding implementation

	public event System.EventHandler<ValueChangedEventArgs<bool>> VisibleChanged;

	public bool Visible {
		get {
			return visible;
		}
		set {
			if( value == visible ) {
				return;
			}
			
			visible = value;

			if( VisibleChanged != null ) {
				VisibleChanged( this, new ValueChangedEventArgs<bool>(visible) );
			}
		}
	}

	#endregion
}
