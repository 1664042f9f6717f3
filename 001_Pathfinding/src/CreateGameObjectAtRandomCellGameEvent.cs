/*
 * A one-shot timed event that, on activation, instantiates a prefab at the centre of a random cell
 * whose pathfinding tags match the mask, shifted by SpawnShift, and then destroys itself. The
 * prefab is null-checked once, in the constructor.
 */
using System;
using UnityEngine;

public class CreateGameObjectAtRandomCellGameEvent : GameEvent {

    #region Fields

    /// <summary>
    /// Upper bound on attempts passed to the random cell search.
    /// </summary>
    private int maxRandomTries = 100;

    #endregion // Fields

    #region Properties

    private UnityEngine.Vector3 SpawnShift { get; set; }

    private GameObject ObjectPrefab { get; set; }

    private uint PathfindingTagMask { get; set; }

    #endregion // Properties

    #region Constructors

    public CreateGameObjectAtRandomCellGameEvent(GameEventType eventType, float timeToActivate, GameObject objectPrefab,
        uint pathfindingTagMask, UnityEngine.Vector3 spawnShift)
        : base(eventType, timeToActivate) {
        if (objectPrefab == null) {
            throw new ArgumentNullException("objectPrefab");
        }
        ObjectPrefab = objectPrefab;
        PathfindingTagMask = pathfindingTagMask;
        SpawnShift = spawnShift;
    }

    #endregion // Constructors

    #region Methods

    protected override void OnActivation() {
        base.OnActivation();
        GenerateObject();
        Destroy();
    }

    private void GenerateObject() {
        Cell cell;
        MovementUtils.GetRandomCell(PathfindingTagMask, maxRandomTries, out cell);

        Vector3 position;
        GameRoot.Instance.TerrainGrid.GetCellCenterPoint(cell, out position);

        // The shift is added to the cell centre. For example, a centre of (2.5, 0, 3.5) with a
        // shift of (0, 1, 0) spawns the object at (2.5, 1, 3.5) with identity rotation. The new
        // instance is not kept.
        GameObject g = GameObject.Instantiate(ObjectPrefab,
            position + SpawnShift,
            Quaternion.identity)
            as GameObject;
    }

    #endregion // Methods
}
