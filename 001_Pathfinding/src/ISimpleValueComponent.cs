/*
 * Base class for controls holding one boxed value. Subclasses override OnGetValue and OnSetValue,
 * and SetValue skips values equal under object.Equals before storing and raising ValueChanged.
 */
using System;
using UnityEngine;

public class ISimpleValueComponent : MonoBehaviour
{
	public event EventHandler ValueChanged;

	public void SetValue( object value )
	{
		object oldValue = this.GetValue( );

		if ( object.Equals( this.GetValue( ), value ) )		
			return;
		
		if ( oldValue == value )
			return;

		this.OnSetValue( value );

		if ( this.ValueChanged != null )
			this.ValueChanged( this, EventArgs.Empty );
	}

	protected virtual void OnSetValue( object value )
	{
	}

	public object GetValue( )
	{
		object value = this.OnGetValue( );

		return value;
	}

	protected virtual object OnGetValue( )
	{
		return null;
	}
}
