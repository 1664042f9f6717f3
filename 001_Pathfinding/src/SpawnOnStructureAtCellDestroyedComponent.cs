/*
 * Watches the structure that occupies targetCell and, when that structure is destroyed,
 * instantiates prefab and then destroys its own game object. Start reads the structure currently
 * at the cell, and structure-added messages replace it whenever a new structure covers the cell.
 * Structure-destroyed messages are compared to the observed structure by reference. The spawn
 * happens either inside that handler or on the next Update, through readyToSpawn and the stored
 * position and orientation fields.
 */
using UnityEngine;

/// <summary>
/// <see cref="SpawnOnStructureAtCellDestroyedComponent"/> represents a component that spawns a prefab when a structure
/// at cell <see cref="targetCell"/> is destroyed.
/// </summary>
public class SpawnOnStructureAtCellDestroyedComponent : MonoBehaviour
{
    public Cell targetCell;

    public GameObject prefab;

    public TransformMode spawnTransformMode;

    public Transform specifiedTransform;
    /// <summary>
    /// When true, the spawn is postponed from the message callback to this component's next Update.
    /// </summary>
    public bool spawnDuringUpdate = true;

    private IStructure ObservedStructure { get; set; }

    #region Unity callbacks

    private void Start()
    {
        if (prefab == null)
        {
            throw new System.NullReferenceException("prefab");
        }

        if (spawnTransformMode == TransformMode.Specified &&
            specifiedTransform == null)
        {
            throw new GameException("specifiedTransform has to be set when using TransformMode.Specified");
        }

        Messenger.AddListener<StructureDestroyedMessage>(
            MessangerMessage.StructureDestroyed,
            Messenger_StructureDestroyed);


        Messenger.AddListener<StructureAddedMessage>(
            MessangerMessage.StructureAdded,
            Messenger_StructureAdded);

        // This seeds the observed structure. Later StructureAdded messages overwrite it for any
        // structure covering targetCell.
        ObservedStructure = GameRoot.Instance.GridSystem.GetStructureAt(targetCell);
    }

    #endregion

    /// <summary>
    /// The destroyed handler sets this when spawnDuringUpdate is on, and Update then performs the
    /// spawn.
    /// </summary>
    bool readyToSpawn = false;
    /// <summary>
    /// These fields hold the placement computed in the destroyed handler for the deferred spawn in
    /// Update.
    /// </summary>
    private Vector3 spawnPositon;
    private Quaternion spawnOrientation;
    private bool isQuitting = false;
    
    private void Update()
    {
        if (readyToSpawn)
        {
            // This is the deferred spawn: it uses the stored placement and then removes this
            // observer object.
            Instantiate(prefab, spawnPositon, spawnOrientation);
            ObjectUtils.Destroy(gameObject);
        }
    }

    private void Messenger_StructureAdded(StructureAddedMessage message)
    {
        // OccupiedCells is searched, so a multi-cell structure becomes the observed one if any of
        // its cells is targetCell.
        if (message.Structure.OccupiedCells.Contains(targetCell))
        {
            ObservedStructure = message.Structure;
        }
    }

    private void Messenger_StructureDestroyed(StructureDestroyedMessage message)
    {
        if (isQuitting)
        {
            return;
        }

        // A destroyed structure that is not the currently observed instance is ignored.
        if (message.Structure == ObservedStructure)
        {
            Vector3 spawnPosition = Vector3.zero;
            Quaternion spawnOrientation = Quaternion.identity;

            switch (spawnTransformMode)
            {
                case TransformMode.Owner:
                    spawnPosition = transform.position;
                    spawnOrientation = transform.rotation;

                    break;
                case TransformMode.Specified:
                    spawnPosition = specifiedTransform.position;
                    spawnOrientation = specifiedTransform.rotation;

                    break;
                // Target mode uses the centre of targetCell with no rotation. If the grid cannot
                // give a centre, the zero position set above is kept.
                case TransformMode.Target:
                    Vector3 cellCenter;

                    if (GameRoot.Instance.TerrainGrid.GetCellCenterPoint(targetCell, out cellCenter))
                    {
                        spawnPosition = cellCenter;
                        spawnOrientation = Quaternion.identity;
                    }

                    break;
            }

            // These lines write the fields. The local spawnOrientation shadows the field of the
            // same name, which is why this. is needed.
            this.spawnPositon = spawnPosition;
            this.spawnOrientation = spawnOrientation;

            if (!spawnDuringUpdate)
            {
                Instantiate(prefab, spawnPositon, spawnOrientation);
                ObjectUtils.Destroy(gameObject);
            }
            else
            {
                readyToSpawn = true;
            }
        }
    }

    void OnApplicationQuit()
    {
        isQuitting = true;
    }

    #region Unity callbacks

    private void OnDestroy()
    {
        // Both listeners registered in Start are removed, with matching types and handlers.
        Messenger.RemoveListener<StructureDestroyedMessage>(
            MessangerMessage.StructureDestroyed,
            Messenger_StructureDestroyed);

        Messenger.RemoveListener<StructureAddedMessage>(
            MessangerMessage.StructureAdded,
            Messenger_StructureAdded);
    }

    #endregion
}
