/*
 * Restricts the player's action input to one grid cell (x, z), and can pause the cutscene until
 * the player acts on that cell. An optional indicator prefab is spawned at the cell's center.
 * Actions on any other cell are cancelled. The first action on the right cell passes through and
 * runs the cleanup steps, which unsubscribe, unpause and remove the indicator. OnCleanUp runs the
 * same steps.
 */
using UnityEngine;

public class PlacingOnSelectedPlaceOnlyCutsceneActionComponentAA : ICutsceneActionComponent
{
    public int x, z;

    public GameObject placementIndicatorPrefab;

    public bool waitUntilPlaced = true;

    private GameObject PlacementIndicator
    {
        get;
        set;
    }

    private ICutsceneController Controller
    {
        get;
        set;
    }

    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        if (waitUntilPlaced)
        {
            this.Controller = controller;
            controller.IsPaused = true;
        }

        if (placementIndicatorPrefab != null)
        {
            Vector3 placementIndicatorPosition;

            GameRoot.Instance.TerrainGrid.GetCellCenterPoint(new Cell(x, z), out placementIndicatorPosition);

            PlacementIndicator = Instantiate(placementIndicatorPrefab, placementIndicatorPosition, Quaternion.identity) as GameObject;
        }

        GameRoot.Instance.InputManager.PerformingAction += PerformingAction;
    }

    private void PerformingAction(object sender, System.ComponentModel.CancelEventArgs args)
    {
        Cell currentCell = GameRoot.Instance.CurrentCell;

        // Example: with x = 3 and z = 5, an action at cell (3, 4) is cancelled and one at (3, 5)
        // passes and ends the wait.
        if (currentCell.x != x || currentCell.z != z)
        {
            args.Cancel = true;
        }
        else
        {
            PerformCleanupOperations();
        }
    }

    protected override void OnCleanUp()
    {
        base.OnCleanUp();

        PerformCleanupOperations();
    }

    private void PerformCleanupOperations()
    {
        GameRoot.Instance.InputManager.PerformingAction -= PerformingAction;

        if (waitUntilPlaced && Controller != null)
        {
            Controller.IsPaused = false;

            Controller = null;
        }

        if (PlacementIndicator != null)
        {
            ObjectUtils.Destroy(PlacementIndicator);

            PlacementIndicator = null;
        }
    }
}
