/*
 * A timed event that, on activation, instantiates a prefab ObjectsCount times at one fixed
 * position and orientation, then destroys itself. The constructor without a count sets it to one.
 */
using System;
using UnityEngine;

public class CreateGameObjectGameEvent : GameEvent {

    #region Properties

    private GameObject ObjectPrefab { get; set; }

    private IVector3 Position { get; set; }

    private IQuaternion Orientation { get; set; }

    private int ObjectsCount { get; set; }

    #endregion // Properties

    #region Constructors

    public CreateGameObjectGameEvent(GameEventType eventType, float timeToActivate, GameObject objectPrefab,
        IVector3 position, IQuaternion orientation, int objectsCount)
        : base(eventType, timeToActivate) {
        if (objectPrefab == null) {
            throw new ArgumentNullException("objectPrefab");
        }
        ObjectPrefab = objectPrefab;
        Position = position;
        Orientation = orientation;
        ObjectsCount = objectsCount;
    }

    public CreateGameObjectGameEvent(GameEventType eventType, float timeToActivate, GameObject objectPrefab,
        IVector3 position, IQuaternion orientation)
        : this(eventType, timeToActivate, objectPrefab, position, orientation, 1) {
    }

    #endregion // Constructors

    #region Methods

    protected override void OnActivation() {
        base.OnActivation();

        // Every copy uses the same position. A count of 3 stacks three objects at one spot, and a
        // count of zero or less creates none but still destroys the event.
        for (int i = 0; i < ObjectsCount; i++) {
            GenerateObject();
        }

        Destroy();
    }

    private void GenerateObject() {
        // The wrappers are turned into Unity types only here, so the values used are whatever they
        // hold when the event fires.
        GameObject g = GameObject.Instantiate(ObjectPrefab, Position.Vector3, Orientation.Quaternion) as GameObject;
    }

    #endregion // Methods
}
