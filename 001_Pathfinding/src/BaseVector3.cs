/*
 * Applies the same guarded pattern to positions: the protected hooks run only after availability
 * is confirmed, and for writes only after the read-only check too.
 */
using UnityEngine;

public abstract class BaseVector3 : IVector3
{
	public bool IsAvailable {
		get {
			return OnIsAvailable();
		}
	}

	public bool IsReadOnly {
		get {
			return OnIsReadOnly();
		}
	}

	public Vector3 Vector3 {
		get {
			ErrorIfNotAvailable();
			return OnGetVector3();
		}

		set {
			ErrorIfNotAvailable();
			// This is reached only when the source is available, so a read-only source throws
			// ReadOnlyException here and OnSetVector3 never runs.
			ErrorIfReadOnly( );
			OnSetVector3( value );
		}
	}


	private void ErrorIfNotAvailable()
	{
		if( !IsAvailable ) {
			throw new GameException( "Vector3 is not available" );
		}
	}


	private void ErrorIfReadOnly()
	{
		if( IsReadOnly ) {
			throw new ReadOnlyException( "Vector3" );
		}
	}


	protected abstract bool OnIsAvailable();
	protected abstract bool OnIsReadOnly();
	protected abstract Vector3 OnGetVector3();
	protected abstract void OnSetVector3( Vector3 val );
}
