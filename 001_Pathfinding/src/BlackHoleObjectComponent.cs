/*
 * Marks an object whose value counts toward closing a black hole when it is swallowed.
 */
using UnityEngine;

public class BlackHoleObjectComponent : MonoBehaviour {
    public float value = 1.0f;
}
