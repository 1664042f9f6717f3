/*
 * Adds two live position sources together. Both must be non-null at construction and both
 * available before a read, and the result is always read-only.
 */
using System;
using UnityEngine;

public class Vector3ShiftVector3 : BaseVector3
{
	public Vector3ShiftVector3( IVector3 origin, IVector3 shift )
	{
		if ( origin == null ) { throw new ArgumentNullException( "origin" ); }
		if ( shift == null ) { throw new ArgumentNullException( "shift" ); }
		Origin = origin;
		Shift = shift;
	}

	IVector3 Origin { get; set; }
	IVector3 Shift { get; set; }

	protected override bool OnIsAvailable()
	{
		return Origin.IsAvailable && Shift.IsAvailable;
	}


	protected override bool OnIsReadOnly()
	{
		return true;
	}


	protected override Vector3 OnGetVector3()
	{
		return Origin.Vector3 + Shift.Vector3;
	}


	protected override void OnSetVector3( Vector3 val )
	{
		throw new NotImplementedException();
	}
}
