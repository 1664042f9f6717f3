/*
 * Holds private speed-coefficient properties and visibility flags with no methods, so only this
 * class could use them; hudState starts true.
 */
using UnityEngine;

public class GameInfoComponent : MonoBehaviour {

    // PROPERTIES  ---------------------------------------------------------

    int SpeedCoef
    {
        get;
        set;
    }

    int PreviousSpeedCoef
    {
        get;
        set;
    }
    
    // FIELDS --------------------------------------------------------------

    bool visible;

    bool hudState = true;
}
