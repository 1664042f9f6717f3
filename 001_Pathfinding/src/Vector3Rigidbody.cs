/*
 * Reads and writes a rigidbody's position directly. It is always writable and is available while
 * the body reference is non-null.
 */
using UnityEngine;

public class Vector3Rigidbody : BaseVector3
{
	public Vector3Rigidbody( Rigidbody body )
	{
        this.body = body;
    }

	
	protected override Vector3 OnGetVector3()
	{
		return body.position;
	}

	
	protected override void OnSetVector3( Vector3 val )
	{
        body.position = val;
	}


	protected override bool OnIsAvailable()
	{
        return body != null;
	}


	protected override bool OnIsReadOnly()
	{
		return false;
	}

    protected Rigidbody body;
}
