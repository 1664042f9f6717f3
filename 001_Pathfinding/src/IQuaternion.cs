/*
 * Wrapped rotation that may be unavailable or read-only.
 */
using UnityEngine;

public interface IQuaternion
{
    bool IsAvailable { get; }
	bool IsReadOnly { get; }
    Quaternion Quaternion { get; set; }
}
