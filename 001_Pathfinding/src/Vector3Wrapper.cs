/*
 * Holds a plain vector with settable availability and read-only flags. By default it is available
 * and writable, and the constructor writes the field directly.
 */
using UnityEngine;

public class Vector3Wrapper : BaseVector3
{
    public Vector3Wrapper( Vector3 vector )
    {
        this.vector = vector;
    }

    public new bool IsReadOnly 
    {
        get {
            // The cast reaches the base property, which calls OnIsReadOnly, whereas reading this
            // property here would recurse. These new members hide the base ones, so code holding a
            // BaseVector3 sees only the getters.
            return ( ( BaseVector3 )this ).IsReadOnly;
        }
        set {
            isReadOnly = value;
        }
    }

    public new bool IsAvailable
    {
        get {
            return ( ( BaseVector3 )this ).IsAvailable;
        }
        set {
            isAvailable = value;
        }
    }

    protected override Vector3 OnGetVector3()
    {
        return vector;
    }

    protected override void OnSetVector3( Vector3 val )
    {
        vector = val;
    }

    protected override bool OnIsAvailable()
    {
        return isAvailable;
    }

    protected override bool OnIsReadOnly()
    {
        return isReadOnly;
    }

    protected Vector3 vector;
    protected bool isReadOnly;
    protected bool isAvailable = true;
}
