/*
 * Tracks which prefab structure is chosen for placement and its quarter-turn orientation, and
 * broadcasts a message whenever either changes. The structure list is copied and sorted by name
 * with the invariant culture, so its order does not depend on the order or locale of the input.
 * Rotation requests arrive as messages through the Messenger listener registered in the
 * constructor. They step the orientation and then go through ChangeStructure, the single place
 * that updates state and broadcasts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StructureSelector {
    private             RotationDirection           rotationDirection = RotationDirection.CCW;
    public              StructureSelector(IEnumerable<GameObject> structures) {
        List<GameObject> structuresList = new List<GameObject>(structures);
        structuresList.Sort((x, y) => Comparer.DefaultInvariant.Compare(x.name, y.name));
        this.Structures = structuresList;
        Messenger.AddListener<RotationMessage>(MessangerMessage.RotatePrebuildStructure, RotatePrebuildStructure);
        this.rotationDirection = GameRoot.Instance.Config.StructureRotationDirection;
    }
    public      StructureOrientation        StructureOrientation            { get; protected set;           }
    public      GameObject                  CurrentStructure                { get; protected set;           }
    public      IList<GameObject>           Structures                      { get; protected set;           }
    /// <summary>
    /// Orientation is treated as an integer from 0 to 3 that wraps around. CW adds one and CCW
    /// subtracts one, so 3 turned CW becomes 0, and 0 turned CCW becomes 3. Any other direction
    /// value leaves the orientation unchanged but still rebroadcasts.
    /// </summary>
    public      void                        RotatePrebuildStructure(RotationMessage message) {
        int newOrientation = (int)StructureOrientation;
        var rotationDirection = message.RotationDirection;
        if (rotationDirection == RotationDirection.CW) {
            newOrientation++;
        }
        if (rotationDirection == RotationDirection.CCW) {
            newOrientation--;
        }
        if (newOrientation > 3) {
            newOrientation = 0;
        }
        if (newOrientation < 0) {
            newOrientation = 3;
        }
        ChangeStructure(CurrentStructure, (StructureOrientation)newOrientation);
    }
    public      void                        ChangeStructure(GameObject newStructure, StructureOrientation newOrientation) {
        // State is set before the broadcast, so listeners that read this selector see the new
        // values.
        this.StructureOrientation = newOrientation;
        CurrentStructure = newStructure;
        CurrentStructureChangedMessage message = new CurrentStructureChangedMessage(newStructure, newOrientation);
        Messenger.Broadcast(MessangerMessage.CurrentStructureChanged, message);
    }
    public      void                        ChangeStructureOrientation(StructureOrientation orientation) {
        ChangeStructure(CurrentStructure, orientation);
    }
}
