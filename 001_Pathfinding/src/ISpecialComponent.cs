/*
 * DoSpecial passes the source character and data unchanged to the subclass's OnDoSpecial
 * implementation.
 */
using UnityEngine;

public abstract class ISpecialComponent : MonoBehaviour
{
    public void DoSpecial(ICharacter source, object data)
    {
        OnDoSpecial(source, data);
    }

    protected abstract void OnDoSpecial(ICharacter source, object target);
}
