/*
 * Each Update, finds the terrain point and grid cell under the mouse. It does this by raycasting
 * from the main camera against the target layers and asking the grid which cell contains the hit.
 * It keeps the last results and broadcasts separate point and cell messages, only when a value or
 * its targeted flag changes. The camera reference is cached and refreshed through the camera
 * manager's change event, so Update does nothing while no main camera exists.
 */
using System;
using UnityEngine;

public class TerrainCursorObserver {
    private TerrainGrid     grid;

    public TerrainCursorObserver(TerrainGrid grid, LayerMask targetMask) {
        if (grid == null)
            throw new ArgumentNullException("grid");
        IsPointTargeted = false;
        // The minimum-value point and cell act as the "nothing targeted" values. They are the same
        // values Update reports on a miss, so a continuing miss causes no repeated broadcast.
        Point = Vector3.one * float.MinValue;
        IsCellTargeted = false;
        Cell = new Cell(int.MinValue, int.MinValue);
        TargetMask = targetMask;
        this.grid = grid;
        GameRoot.Instance.CameraManager.MainCamera.ValueChanged += MainCamera_ValueChanged;
        UpdateCameraInfo();
    }

    public LayerMask    TargetMask      { get; protected set; }
    public bool         IsCellTargeted  { get; protected set; }
    public Cell         Cell            { get; protected set; }
    public bool         IsPointTargeted { get; protected set; }
    public Vector3      Point           { get; set; }

    private Camera      MainCamera      { get; set; }

    private void MainCamera_ValueChanged(object sender, ValueChangedEventArgs<Camera> args) {
        UpdateCameraInfo();
    }
    private void UpdateCameraInfo() {
        this.MainCamera = GameRoot.Instance.CameraManager.MainCamera.Value;
    }

    public void Update() {
        if (MainCamera == null)
            return;
        Vector3 inputPos      = Input.mousePosition;
        Ray     ray           = MainCamera.ScreenPointToRay(inputPos);
        RaycastHit hitInfo;
        // The ray has unlimited length but only hits colliders on the layers in TargetMask.
        bool    isPointFound  = Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, (int)TargetMask);
        bool    isCellTargeted = false;
        var     cell          = new Cell(int.MinValue, int.MinValue);
        var     point         = Vector3.one * float.MinValue;
        if (isPointFound) {
            point                       = hitInfo.point;
            // The cell is looked up only when the ray hits. A hit outside the grid gives a
            // targeted point but leaves the cell flag false.
            isCellTargeted              = grid.GetCellAtPoint(point, out cell);
        }
        UpdateValues(cell, isCellTargeted, point, isPointFound);
    }
    private void UpdateValues(Cell cell, bool isCellTargeted, Vector3 point, bool isPointTargeted) {
        // Unity's Vector3 != compares with a small tolerance, so tiny cursor movements may not
        // count as a point change.
        bool shouldBrodcastCell = Cell != cell || IsCellTargeted != isCellTargeted ? true : false;
        bool shouldBrodcastPoint = Point != point || IsPointTargeted != isPointTargeted ? true : false;

        if (shouldBrodcastCell) {
            Cell = cell;
            IsCellTargeted = isCellTargeted;
        }
        if (shouldBrodcastPoint) {
            // Fields are updated before any broadcast, so listeners that read this observer see
            // the new values. The point message is always sent before the cell message.
            Point = point;
            IsPointTargeted = isPointTargeted;
        }
        if (shouldBrodcastPoint) {
            Messenger.Broadcast(MessangerMessage.TerrainPointChanged, new PointChangedMessage(point, isPointTargeted));
        }
        if (shouldBrodcastCell) {
            Messenger.Broadcast(MessangerMessage.TerrainCellChanged, new CellChangedMessage(cell, isCellTargeted));
        }
    }
}
