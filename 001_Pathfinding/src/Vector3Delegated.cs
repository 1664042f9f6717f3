/*
 * Builds a position source from delegates that can be assigned or replaced at any time after
 * construction. Without explicit availability or read-only delegates, it is available when a
 * getter is assigned and writable when a setter is assigned.
 */
using System;
using UnityEngine;

public class Vector3Delegated : BaseVector3
{
    public Vector3Delegated( )
    {
    }

    public delegate Vector3 GetVector3Delegate();
    public Vector3Delegated.GetVector3Delegate GetVector3Func { get; set; }

    public delegate void SetVector3Delegate( Vector3 val );
    public Vector3Delegated.SetVector3Delegate SetVector3Func { get; set; }

    public delegate bool IsAvailableDelegate();
    public Vector3Delegated.IsAvailableDelegate IsAvailableFunc { get; set; }

    public delegate bool IsReadOnlyDelegate();
    public Vector3Delegated.IsReadOnlyDelegate IsReadOnlyFunc { get; set; }


    protected override Vector3 OnGetVector3()
    {
        // This runs only when the source is available. If IsAvailableFunc reports true with no
        // getter assigned, it throws naming the delegate.
        if( GetVector3Func == null ) { throw new NullReferenceException( "GetVector3Func" ); }
        return GetVector3Func();
	}


    protected override void OnSetVector3( Vector3 val )
    {
        if( SetVector3Func == null ) { throw new NullReferenceException( "SetVector3Func" ); }
        SetVector3Func( val );
    }


    protected override bool OnIsAvailable()
    {
		bool isGetVector3 = GetVector3Func != null;
        bool isIsAvailableNull = IsAvailableFunc == null;
        if( isIsAvailableNull ) {
			return isGetVector3;
		}
        // An explicit delegate overrides the default and is called on every check.
        return IsAvailableFunc();
    }


    protected override bool OnIsReadOnly()
    {
		bool isSetVector3 = SetVector3Func != null;
        bool isIsReadOnlyNull = IsReadOnlyFunc == null;
        if( isIsReadOnlyNull ) {
			return !isSetVector3;
		}
        return IsReadOnlyFunc();
    }
}
