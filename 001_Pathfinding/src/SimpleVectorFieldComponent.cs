/*
 * Defines a vector field from a set of local-space sample vectors, each weakened by its distance
 * to the queried point, and combines them axis by axis into one world-space vector. Gizmos draw
 * each sample as a yellow line in the scene view.
 */
using UnityEngine;
using System;

public class SimpleVectorFieldComponent : IVectorFieldComponent
{
    public FieldVector[] fieldVectors;
    public float distanceInfluenceCoef = 1f;

    private int[] InterpolationElementsIndexes { get; set; }
    private float[] InterpolationElementsSqrDistances { get; set; }

    #region VectorField

    public override Vector3 GetVectorAtPoint(Vector3 point)
    {
        if (fieldVectors == null || fieldVectors.Length == 0)
        {
            return Vector3.zero;
        }

        Vector3 selfPosition = transform.position;
        Quaternion selfRotation = transform.rotation;

        selfRotation = Quaternion.Inverse(selfRotation);

        // The point is brought into local space by undoing only position and rotation; scale is
        // not removed.
        Vector3 localPointPos = (selfRotation * (point - selfPosition));

        // Starting max at float.MinValue and min at float.MaxValue lets the first sample set both.
        Vector3 maxVec = Vector3.one * float.MinValue;
        Vector3 minVec = Vector3.one * float.MaxValue;

        for (int i = 0; i < fieldVectors.Length; i++)
        {
            float distance = (fieldVectors[i].position - localPointPos).magnitude;
            // Attenuation is 1 / (1 + distance * distanceInfluenceCoef): a vector (4,0,0) at
            // distance 3 with coefficient 1 contributes (1,0,0).
            Vector3 fieldVec = fieldVectors[i].vector / (1f + distance * distanceInfluenceCoef);

            maxVec = Vector3.Max(maxVec, fieldVec);
            minVec = Vector3.Min(minVec, fieldVec);
        }

        float x = 0;
        // Opposite signs on an axis cancel, so samples 2 and -0.5 give 1.5. Same signs keep the
        // larger magnitude, so 2 and 1 give 2, and -3 and -1 give -3.
        if (maxVec.x > 0 && minVec.x < 0)
        {
            x = maxVec.x + minVec.x;
        }
        else if (Mathf.Abs(maxVec.x) > Mathf.Abs(minVec.x))
        {
            x = maxVec.x;
        }
        else
        {
            x = minVec.x;
        }

        float y = 0;
        if (maxVec.y > 0 && minVec.y < 0)
        {
            y = maxVec.y + minVec.y;
        }
        else if (Mathf.Abs(maxVec.y) > Mathf.Abs(minVec.y))
        {
            y = maxVec.y;
        }
        else
        {
            y = minVec.y;
        }

        float z = 0;
        if (maxVec.z > 0 && minVec.z < 0)
        {
            z = maxVec.z + minVec.z;
        }
        else if (Mathf.Abs(maxVec.z) > Mathf.Abs(minVec.z))
        {
            z = maxVec.z;
        }
        else
        {
            z = minVec.z;
        }

        // The result is turned back from local space to world space.
        Vector3 ret = transform.rotation * new Vector3(x, y, z);

        return ret;
    }

    #endregion


    private void OnDrawGizmos()
    {
        if (fieldVectors == null || fieldVectors.Length == 0)
        {
            return;
        }

        Bounds bounds = new Bounds(fieldVectors[0].position, Vector3.zero);
        for (int i = 0; i > fieldVectors.Length; i++)
        {
            bounds.Encapsulate(fieldVectors[i].position);
        }

        Vector3 selfPosition = transform.position;
        Quaternion selfRotation = transform.rotation;

        foreach (FieldVector fv in fieldVectors)
        {
            Gizmos.color = Color.yellow;
            Vector3 position = selfPosition + (selfRotation * fv.position);
            // The drawn lines show the raw sample vectors, without the distance attenuation used
            // in GetVectorAtPoint.
            Vector3 vec = position + selfRotation * fv.vector;
            Gizmos.DrawLine(position, vec);
        }
    }

    /// <summary>
    /// Serializable so the sample array can be edited in the inspector; position and vector are in
    /// the component's local frame.
    /// </summary>
    [Serializable]
    public class FieldVector
    {
        public Vector3 position;
        public Vector3 vector;
    }
}
