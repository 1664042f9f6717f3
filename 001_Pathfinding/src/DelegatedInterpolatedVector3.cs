/*
 * Adapts two caller-supplied functions to the interpolated-curve interface, passing k through
 * unchanged. Both functions are required at construction.
 */
using System;
using UnityEngine;

public class DelegatedInterpolatedVector3 : IInterpolatedVector3
{
	public DelegatedInterpolatedVector3( Func< float, Vector3 > getVector3Func, Func< float, Vector3 > getTangentFunc )
	{
		if (getVector3Func == null) { throw new System.ArgumentNullException("getVector3Func");}
		GetVector3Func = getVector3Func;

		if (getTangentFunc == null) {throw new System.ArgumentNullException("getTangentFunc");}
		GetTangentFunc = getTangentFunc;
	}


	public Func< float, Vector3 > GetVector3Func { get; protected set; }
	public Func< float, Vector3 > GetTangentFunc { get; protected set; }

	public Vector3 GetVector3( float k )
	{
		return GetVector3Func( k );
	}

	public Vector3 GetTangent( float k )
	{
		return GetTangentFunc( k );
	}
}
