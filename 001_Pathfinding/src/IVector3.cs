/*
 * Wrapped position that may be unavailable or read-only.
 */
using UnityEngine;

public interface IVector3
{
    bool IsAvailable { get; }
    bool IsReadOnly { get; }
    Vector3 Vector3 { get; set; }
}
