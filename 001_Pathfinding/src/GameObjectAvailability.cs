/*
 * Reports availability as whether the wrapped GameObject is non-null; Unity's overloaded equality
 * also counts a destroyed object as null.
 */
using UnityEngine;

public class GameObjectAvailability : IAvailable
{
    private GameObject gameObject;

    public GameObjectAvailability(GameObject gameObject)
    {
        this.gameObject = gameObject;
    }

    public bool IsAvailable
    {
        get
        {
            return this.gameObject != null;
        }
    }
}
