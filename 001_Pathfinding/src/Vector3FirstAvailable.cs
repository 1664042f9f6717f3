/*
 * Forwards to the first entry of Vectors that reports itself available, rescanned on every call.
 * Read-only state and writes go to that same entry, whose own guards run again on the write. A
 * null array, or one with no available entry, leaves it unavailable.
 */
using UnityEngine;

public class Vector3FirstAvailable : BaseVector3
{
	public Vector3FirstAvailable( IVector3[] vectors )
	{
		Vectors = vectors;
	}

	public IVector3[] Vectors { get; set; }


	protected override bool OnIsAvailable()
	{
		return GetFirstAvailable() != null;
	}


	protected override bool OnIsReadOnly()
	{
		IVector3 vector = GetFirstAvailable();
		if( vector == null ) {
			return true;
		}
		return vector.IsReadOnly;
	}


	protected override Vector3 OnGetVector3()
	{
		return GetFirstAvailable().Vector3;
	}


	protected override void OnSetVector3( Vector3 val )
	{
		GetFirstAvailable().Vector3 = val;
	}
	
	
	public IVector3 GetFirstAvailable()
	{
		if ( Vectors == null ) {
			return null;
		}
		for ( int i = 0; i < Vectors.Length; i++ ) {
			if( Vectors[ i ].IsAvailable ) {
				return Vectors[ i ];
			}
		}
		return null;
	}
}
