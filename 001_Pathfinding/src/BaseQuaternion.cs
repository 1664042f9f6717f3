/*
 * Wraps a rotation source behind guards: the public properties call four protected hooks, and
 * every read or write of Quaternion first passes the checks below.
 */
using UnityEngine;

public abstract class BaseQuaternion : IQuaternion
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

	public Quaternion Quaternion {
		get {
			ErrorIfNotAvailable();
			return OnGetQuaternion();
		}

		set {
			ErrorIfNotAvailable();
			// Availability is checked first, so a source that is both unavailable and read-only
			// throws GameException rather than ReadOnlyException.
			ErrorIfReadOnly( );
			OnSetQuaternion( value );
		}
	}


	private void ErrorIfNotAvailable()
	{
		if( !IsAvailable ) {
			throw new GameException( "Quaternion is not available" );
		}
	}


	private void ErrorIfReadOnly()
	{
		if( IsReadOnly ) {
			throw new ReadOnlyException( "Quaternion" );
		}
	}


	protected abstract bool OnIsAvailable();
	protected abstract bool OnIsReadOnly();
	protected abstract Quaternion OnGetQuaternion();
	protected abstract void OnSetQuaternion( Quaternion val );
}
