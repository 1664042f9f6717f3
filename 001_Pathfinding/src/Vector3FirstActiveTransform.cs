/*
 * Tracks the position of the first transform in the array whose object is active in the hierarchy,
 * skipping null entries. The choice is remade on every check, read and write, so it follows
 * objects as they are activated or deactivated.
 */
using System;
using UnityEngine;

public class Vector3FirstActiveTransform : BaseVector3
{
	public Vector3FirstActiveTransform( Transform[] transforms, bool readOnly )
	{
		Transforms = transforms;
		ReadOnly = readOnly;
	}

	public TransformVectorSpace TransformVectorSpace { get; set; }

	public Transform[] Transforms { get; set; }

	public bool ReadOnly { get; set; }


	protected override bool OnIsAvailable()
	{
		return GetFirstActiveTransform() != null;
	}


	/// <summary>
	/// The ReadOnly flag applies only while some transform is active; with none active, the source
	/// is read-only.
	/// </summary>
	protected override bool OnIsReadOnly()
	{
		Transform activeTransform = GetFirstActiveTransform();
		if ( activeTransform == null ) {
			return true;
		}
		return ReadOnly;
	}


	protected override Vector3 OnGetVector3()
	{
		switch ( TransformVectorSpace ) {
		case TransformVectorSpace.local:
			return GetFirstActiveTransform().localPosition;
		case TransformVectorSpace.global:
			return GetFirstActiveTransform().position;
		default:
			// Other space values throw on read, while the setter below ignores them.
			throw new NotImplementedException();
		}
	}


	protected override void OnSetVector3( Vector3 val )
	{
		switch ( TransformVectorSpace ) {
		case TransformVectorSpace.local:
			GetFirstActiveTransform().localPosition = val;
			break;
		case TransformVectorSpace.global:
			GetFirstActiveTransform().position = val;
			break;
		}
	}


	public Transform GetFirstActiveTransform()
	{
		if ( Transforms == null ) {
			return null;
		}
		for ( int i = 0; i < Transforms.Length; i++ ) {
			if( Transforms[ i ] != null && Transforms[ i ].gameObject.activeInHierarchy ) {
				return Transforms[ i ];
			}
		}
		return null;
	}
}
