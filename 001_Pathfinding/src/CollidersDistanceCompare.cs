/* Classes that implements IComparer are useful to sort colliders by their
 * distance to a position. Sort() method provides right ordering depending of the
 * Descending value.
 * 
 * If Descending is set to TRUE then min values are obtained by using [last index]
 * If Descending is set to FALSE then min values are obtained by using [0]
 * Happens the same situation for max values but inverting Descending value
 */

using UnityEngine;

public class CollidersDistanceCompare : System.Collections.Generic.Comparer<Collider>
{
    public CollidersDistanceCompare(Vector3 basePosition, bool descending)
    {
        BasePosition = basePosition;
        Descending = descending;
    }

    public Vector3 BasePosition { get; set; }
    public bool Descending { get; set; }

    /// <summary>
    /// Squared distances are compared to skip a square root; they order the same as true distances.
    /// For a base at the origin, points at (3,0,0) and (0,4,0) compare as 9 and 16.
    /// </summary>
    public override int Compare(Collider x, Collider y)
    {
        float xContinuousSqrMagnitude = (x.transform.position - BasePosition).sqrMagnitude;
        float yContinuoussqrMagnitude = (y.transform.position - BasePosition).sqrMagnitude;

        if (xContinuousSqrMagnitude > yContinuoussqrMagnitude)
        {
            // Descending makes the farther collider sort first.
            return Descending ? -1 : 1;
        }
        else if (xContinuousSqrMagnitude < yContinuoussqrMagnitude)
        {
            return Descending ? 1 : -1;
        }
        return 0;
    }	
}
