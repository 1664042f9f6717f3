/*
 * Offsets another position source by a fixed vector, reading the origin live on each access.
 * Availability follows the origin, the source is always read-only, and a null origin is rejected
 * at construction.
 */
using System;
using UnityEngine;

public class Vector3Shift : BaseVector3
{
	public Vector3Shift( IVector3 origin, Vector3 shift )
	{
		if ( origin == null ) { throw new ArgumentNullException( "origin" ); }
		Origin = origin;
		Shift = shift;
	}

	IVector3 Origin { get; set; }
	Vector3 Shift { get; set; }

	protected override bool OnIsAvailable()
	{
		return Origin.IsAvailable;
	}


	protected override bool OnIsReadOnly()
	{
		return true;
	}


	protected override Vector3 OnGetVector3()
	{
		return Origin.Vector3 + Shift;
	}


	protected override void OnSetVector3( Vector3 val )
	{
		throw new NotImplementedException();
	}
}
