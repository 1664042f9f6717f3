/*
 * Allows placing one chosen structure only with its footprint exactly on a given spot, and, when
 * orientationIsImportnt is set, only in one of the allowed orientations. OnDoAction computes the
 * target footprint from the structure's base placement mask, rotated to placementOrientation and
 * anchored at (x, z). It marks those cells with optional indicators and hooks the action event.
 * Each action is cancelled unless structure, orientation and footprint all match; the first match
 * unhooks, unpauses and removes the indicators.
 */
using System;
using System.Linq;
using UnityEngine;

public class PlacingSpecificStructureOnSpecificPlaceOnlyCutsceneActionComponent : ICutsceneActionComponent
{
    public int x, z;

    public StructureOrientation placementOrientation;

    public GameObject structure;

    public StructureOrientation[] correctOrientations;

    public GameObject placementIndicatorPrefab;

    public bool orientationIsImportnt = true;

    public bool waitUntilPlaced = true;

    private GameObject[] PlacementIndicators
    {
        get;
        set;
    }

    private ICutsceneController Controller
    {
        get;
        set;
    }

    private Cell[] RealPlacementCellsSorted
    {
        get;
        set;
    }

    private ValidityMask StructureAreaBase
    {
        get;
        set;
    }

    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        // These checks log errors but do not stop the setup below.
        if (orientationIsImportnt && correctOrientations.Length == 0)
        {
            Debug.LogError("When orientationIsImportant correctOrientations array cannot be empty");
        }

        if (structure == null)
        {
            Debug.LogError("structure cannot be null");
        }

        // The controller is stored even without waitUntilPlaced, because PerformCleanupOperations
        // uses it as the sign that setup ran.
        this.Controller = controller;

        if (waitUntilPlaced)
        {
            Controller.IsPaused = true;
        }

        {
            StructurePrebuildDataProviderComponent structurePrebuildDataProvider =
                ObjectUtils.SafeGetComponent<StructurePrebuildDataProviderComponent>(structure);

            StructureAreaBase = structurePrebuildDataProvider.PrebuildData.BasePlacementMaskWithMargin.Copy();

            ValidityMask rotatedValidityMask = StructureAreaBase.Copy();

            // The orientation's integer value is the number of RotateCW calls, so an orientation
            // with value 2 rotates the mask twice.
            for (int i = 0; i < (int)placementOrientation; i++)
            {
                rotatedValidityMask.RotateCW();
            }

            // Only the mask's Valid cells become real grid cells, with (x, z) as the anchor.
            this.RealPlacementCellsSorted = rotatedValidityMask.ToRealCellArray(new Cell(this.x,this.z), CellState.Valid);

            // Sorting fixes the order, so IsPlacingAreaCorrect can compare the footprints element
            // by element.
            Array.Sort(this.RealPlacementCellsSorted);

            if (placementIndicatorPrefab != null)
            {
                this.PlacementIndicators = new GameObject[this.RealPlacementCellsSorted.Length];

                for(int i = 0; i < this.PlacementIndicators.Length; i++)
                {
                    Vector3 placementIndicatorPosition;

                    GameRoot.Instance.TerrainGrid.GetCellCenterPoint(this.RealPlacementCellsSorted[i], out placementIndicatorPosition);

                    PlacementIndicators[i] = Instantiate(placementIndicatorPrefab, placementIndicatorPosition, Quaternion.identity) as GameObject;
                }
            }
        }

        GameRoot.Instance.InputManager.PerformingAction += PerformingAction;
    }

    private void PerformingAction(object sender, System.ComponentModel.CancelEventArgs args)
    {
        // Checks run in order: wrong structure, then wrong orientation, then wrong footprint. The
        // first failure cancels the action and skips the rest.
        if (GameRoot.Instance.StructureSelector.CurrentStructure != this.structure)
        {
            args.Cancel = true;

            return;
        }

        StructureOrientation currentStructureOrientation = GameRoot.Instance.StructureSelector.StructureOrientation;

        if (this.orientationIsImportnt && !this.correctOrientations.Contains(currentStructureOrientation))
        {
            args.Cancel = true;

            return;
        }

        Cell currentCell = GameRoot.Instance.CurrentCell;

        // The footprint is recomputed for the current cell and orientation, so another orientation
        // still passes if its footprint covers the same cells.
        if (!this.IsPlacingAreaCorrect(currentCell, currentStructureOrientation))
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
        // A null controller means setup never ran or cleanup already ran, so the unhook and
        // unpause happen once.
        if(Controller == null)
        {
            return;
        }

        GameRoot.Instance.InputManager.PerformingAction -= PerformingAction;

        Controller.IsPaused = false;

        Controller = null;

        if(PlacementIndicators != null)
        {
            foreach(GameObject placementIndicator in PlacementIndicators)
            {
                ObjectUtils.Destroy(placementIndicator);
            }

            PlacementIndicators = null;
        }
    }

    /// <summary>
    /// Compares the footprint at the tested cell with the target footprint.
    /// RealPlacementCellsSorted is set in OnDoAction.
    /// </summary>
    private bool IsPlacingAreaCorrect(Cell testedCell, StructureOrientation structureOrientation)
    {
        // Example: if the sorted target cells are (2,3),(2,4) and the tested footprint sorts to
        // (2,3),(2,5), the second pair differs and the method returns false.
        ValidityMask rotatedValidityMask = StructureAreaBase.Copy();

        for (int i = 0; i < (int)structureOrientation; i++)
        {
            rotatedValidityMask.RotateCW();
        }

        Cell[] currentCells = rotatedValidityMask.ToRealCellArray(testedCell, CellState.Valid);

        Array.Sort(currentCells);
    
        for(int i = 0; i < currentCells.Length; i++)
        {
            if(this.RealPlacementCellsSorted[i] != currentCells[i])
            {
                return false;
            }
        }

        return true;
    }
}
