/*
 * Stores polyline points in local space and returns them converted to world space through this
 * transform.
 */
using UnityEngine;

public class PolyLineComponent : MonoBehaviour {

	public Vector3[] positions = new Vector3[]{};

    public Vector3[] GetPositionsAbsolute() {
        Transform tr = this.transform;
        return positions.Convert(v => tr.TransformPoint(v));
        
    }
}
