/*
 * Activates the given objects one at a time in array order, one for each strike event of the
 * rocket drill.
 */
using UnityEngine;

public class OnRocketDrillStrikeConsecutiveActivateComponent : MonoBehaviour {

    public RocketDrillComponent rocketDrill;
    public GameObject[] objectsToActivateOnStrike;

    private int IndexOfObjectToActivate { get; set; }

    void Start() {
        if (rocketDrill == null) {
            throw new System.NullReferenceException("rocketDrill");
        }
        rocketDrill.DrillStrike += RocketDrill_DrillStrike;
    }

    void RocketDrill_DrillStrike(object sender, System.EventArgs e) {
        // After the index passes the end of the array, further strikes do nothing. A null slot
        // still uses up a strike: with [A, null, B], the third strike activates B.
        if (objectsToActivateOnStrike != null && objectsToActivateOnStrike.Length > IndexOfObjectToActivate) {
            if (objectsToActivateOnStrike[IndexOfObjectToActivate] != null) {
                objectsToActivateOnStrike[IndexOfObjectToActivate].SetActive(true);
            }
            IndexOfObjectToActivate++;
        }
    }
}
