/*
 * Abstract component base that samples a vector field at a world point; the vector-field movers
 * query it on every physics step.
 */
using UnityEngine;

public abstract class IVectorFieldComponent : MonoBehaviour {
	public abstract Vector3 GetVectorAtPoint(Vector3 point);
}
