/*
 * Projects the placement validity mask of the currently selected structure at the cell under the
 * cursor. Four messages feed its state: cell changes, structure and orientation changes, placed
 * structures, and an on/off switch. Each of these recomputes the mask through the grid system, but
 * only while the object is active. Listeners are registered in Awake, before Start deactivates the
 * object, so the stored cell and structure data stay current while hidden. Recalculate needs both
 * a targeted cell and prebuild data before it can draw anything.
 */
using UnityEngine;

public class ObjectPlacementAreaComponent : MonoBehaviour {

    ValidityMaskGridComponent validityMaskGrid;
    /// <summary>
    /// Holds int.MinValue coordinates until the first cell change message arrives.
    /// </summary>
    Cell cell = new Cell(int.MinValue, int.MinValue);
    StructureOrientation structureOrientation;
    bool isCellTargeted;
    IStructurePrebuildData prebuildData;
    GameObject previousPrefab;

    private Transform Transform { get; set; }

    #region MonoBehaviour implementation

    private void Awake() {
        Transform = transform;
        Messenger.AddListener<CellChangedMessage>(MessangerMessage.TerrainCellChanged, TerrainCellChanged);
        Messenger.AddListener<CurrentStructureChangedMessage>(MessangerMessage.CurrentStructureChanged, CurrentStructureChanged);
        Messenger.AddListener<StructureAddedMessage>(MessangerMessage.StructureAdded, StructurePlaced);
        Messenger.AddListener<SetStateMessage<bool>>(MessangerMessage.ObjectPlacementAreaSetState, ObjectPlacementAreaSetState);
        validityMaskGrid = Transform.GetComponentInChildren<ValidityMaskGridComponent>();
    }

    private void Start() {
        gameObject.SetActive(false);
    }

    private void ObjectPlacementAreaSetState(SetStateMessage<bool> message) {
        // Switching the area on recomputes right away, so the mask reflects whatever happened
        // while it was off.
        gameObject.SetActive(message.State);
        if(message.State) {
            Recalculate();
        }
    }

    private void StructurePlaced(StructureAddedMessage message) {
        if(gameObject.activeSelf) {
            Recalculate();
        }
    }

    private void CurrentStructureChanged(CurrentStructureChangedMessage message) {
        structureOrientation = message.StructureOrientation;

        // Prebuild data is extracted only when a different, non-null prefab is selected. A null
        // selection keeps the old data but clears previousPrefab, so picking the same prefab again
        // re-extracts it.
        if(previousPrefab != message.Structure && message.Structure != null) {
            prebuildData = StructureUtils.ExtractStructurePrebuildData(message.Structure);
        }

        previousPrefab = message.Structure;

        if(gameObject.activeSelf) {
            Recalculate();
        }
    }

    private void TerrainCellChanged(CellChangedMessage message) {
        cell = message.Cell;
        isCellTargeted = message.IsCellTargeted;

        if(!isCellTargeted) {
            Hide();
        } else {
            Show();
        }

        if(gameObject.activeSelf) {
            Recalculate();
        }
    }

    void Hide() {
        validityMaskGrid.Hide();
    }

    void Show() {
        validityMaskGrid.Show();
    }

    void Recalculate() {
        // With no targeted cell or no structure data yet, the projector keeps its previous mask.
        if(!isCellTargeted || prebuildData == null) {
            return;
        }
        bool success;
        ValidityMask mask = GameRoot.Instance.GridSystem.CreateOnTerrainValidityMaskForStructure(prebuildData, cell, structureOrientation, out success);
        // A null mask is replaced by an empty one inside SetValidityMask. SetPosition then shows
        // or hides the projector depending on whether the cell has a centre point.
        validityMaskGrid.SetValidityMask(mask);
        validityMaskGrid.SetPosition(cell);
    }


    #endregion
}
