/*
 * Shows a one-cell marker under the cursor, coloured by whether the movement grid can walk that
 * cell, and only while the indicator state is on. IsVisible starts false, so Start hides the
 * marker until an on message arrives. A cell change shows the marker only when a cell is targeted
 * and the indicator is visible, and hides it otherwise. Show always recalculates first, which
 * rebuilds the mask and moves the projector to the current cell.
 */
using UnityEngine;

public class TargetedCellIndicatorComponent : MonoBehaviour {

    ValidityMaskGridComponent validityMaskGrid;
    Cell cell = new Cell(int.MinValue, int.MinValue);
    bool isCellTargeted;

    private Transform Transform { get; set; }

    private bool IsVisible { get; set; }

    #region MonoBehaviour implementation

    private void Awake() {
        Transform = transform;
        Messenger.AddListener<CellChangedMessage>(MessangerMessage.TerrainCellChanged, TerrainCellChanged);
        Messenger.AddListener<SetStateMessage<bool>>(MessangerMessage.TargetedCellIndicatorState, TargetedCellIndicatorState);
        validityMaskGrid = Transform.GetComponentInChildren<ValidityMaskGridComponent>();
    }

    private void Start() {
        if(IsVisible) {
            Show();
        } else {
            Hide();
        }
    }

    private void TargetedCellIndicatorState(SetStateMessage<bool> message) {
        IsVisible = message.State;

        if(IsVisible) {
            Show();
        } else {
            Hide();
        }
    }

    private void TerrainCellChanged(CellChangedMessage message) {
        cell = message.Cell;
        isCellTargeted = message.IsCellTargeted;

        if(isCellTargeted && IsVisible) {
            Show();
        } else {
            Hide();
        }
    }

    void Hide() {
        // The mask grid is searched for in children during Awake and may be absent, so both Show
        // and Hide tolerate a null reference.
        if(validityMaskGrid != null) {
            validityMaskGrid.Hide();
        }
    }

    void Show() {
        if(validityMaskGrid != null) {
            Recalculate();
            validityMaskGrid.Show();
        }
    }

    void Recalculate() {
        if(!isCellTargeted) {
            return;
        }

        bool isWalkable = GameRoot.Instance.MovementGrid.IsWalkable(cell);
        // A 1×1 mask with its pivot at (0,0) lands exactly on the targeted cell; it is Valid
        // (blue) when walkable and Invalid (red) otherwise.
        ValidityMask mask = new ValidityMask(1, 1, isWalkable ? CellState.Valid : CellState.Invalid, new Cell(0, 0));
        validityMaskGrid.SetValidityMask(mask);
        validityMaskGrid.SetPosition(cell);
    }

    #endregion
}
