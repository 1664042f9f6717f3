/*
 * Holds a character assigned by subclasses; the huge spider collects these as its segments.
 */
using UnityEngine;

public class ICharacterComponent : BaseDestroyableMonoBehaviour
{
    public ICharacter Character
    {
        get;
        protected set;
    }
}
