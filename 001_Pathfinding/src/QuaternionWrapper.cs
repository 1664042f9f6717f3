/*
 * Holds a quaternion in a field and is always available and writable. This lets the constructors
 * assign through the guarded base setter without it throwing.
 */
using UnityEngine;

public class QuaternionWrapper : BaseQuaternion
{
    public QuaternionWrapper( )
    {
        Quaternion = Quaternion.identity;
    }

    public QuaternionWrapper( Quaternion val )
    {
        Quaternion = val;
    }

    protected override Quaternion OnGetQuaternion()
    {
        return quaternion;
    }

    protected override bool OnIsAvailable()
    {
        return true;
    }

    protected override bool OnIsReadOnly()
    {
        return false;
    }

    protected override void OnSetQuaternion( Quaternion val )
    {
        quaternion = val;
    }

    protected Quaternion quaternion;
}
