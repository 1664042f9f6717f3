/*
 * Lets a designer place either grid structures or free objects under the mouse. Enter subscribes
 * to input and terrain messages, shows the placement area and command border, publishes a fresh
 * orders-menu model and builds the first ghost. Exit undoes each of these and destroys the ghost.
 * UpdateStructureGhostAndOrdersMenu keeps a preview ghost in step with the selector's current
 * structure and the current cell. PerformAction places structures with prebuild data through
 * GridSystem and drops anything else at a raycast hit point. Cancelling clears GameRoot's control
 * state.
 */
using System;
using UnityEngine;

public class DesignerObjectPlacingUserControlState : IUserControlState
{
    /// <summary>
    /// The argument is stored and later passed as the layer mask for the free-placement raycast in
    /// PerformAction.
    /// </summary>
    public DesignerObjectPlacingUserControlState(int noStucturesPlacingLayerayers)
	{
        NoStucturesPlacingLayer = noStucturesPlacingLayerayers;
    }

    /// <summary>
    /// Holds the structure the ghost was last built for. Comparing it with the selector's current
    /// structure decides whether the ghost is rebuilt or only repositioned.
    /// </summary>
    GameObject CurrentStructure { get; set; }
    GameObject StructureGhost { get; set; }
    int NoStucturesPlacingLayer { get; set; }
    PlacingOrdersMenuModel PlacingOrdersMenuModel { get; set; }

    public void Enter()
    {
        Messenger.AddListener<PerformActionMessage>(MessangerMessage.PerformAction, PerformAction);
        Messenger.AddListener<PerformActionMessage>(MessangerMessage.PerformSecondaryAction, PerformSecondaryAction);
        Messenger.AddListener<CancelActionMessage>(MessangerMessage.CancelAction, CancelAction);
        Messenger.AddListener<CellChangedMessage>(MessangerMessage.TerrainCellChanged, CellChanged);
        Messenger.AddListener<CurrentStructureChangedMessage>(MessangerMessage.CurrentStructureChanged, CurrentStructureChanged);
        Messenger.Broadcast(MessangerMessage.ObjectPlacementAreaSetState, new SetStateMessage<bool>(true));
        Messenger.Broadcast(MessangerMessage.CommandBorderSetState, new SetStateMessage<bool>(true));

        GameRoot.Instance.CursorsManager.SetCursor(GameCursor.Construct);

        // A new menu model is created on each Enter, and UpdateStructureGhostAndOrdersMenu fills
        // in its caption.
        this.PlacingOrdersMenuModel = new PlacingOrdersMenuModel();
        IOrdersMenuModelProvider orderMenModelProvider =
            new OrdersMenuModelProvider(null, this.PlacingOrdersMenuModel);
        Messenger.Broadcast(MessangerMessage.OrdersMenuModelProviderChanged, new ValueChangedMessage<IOrdersMenuModelProvider>(orderMenModelProvider));

        // Builds the ghost for the structure already selected at entry, without waiting for a
        // change message.
        this.UpdateStructureGhostAndOrdersMenu();
    }

    public void Exit()
    {
        // Publishing null withdraws the menu model that Enter published.
        Messenger.Broadcast(MessangerMessage.OrdersMenuModelProviderChanged, new ValueChangedMessage<IOrdersMenuModelProvider>(null));
        Messenger.RemoveListener<PerformActionMessage>(MessangerMessage.PerformAction, PerformAction);
        Messenger.RemoveListener<PerformActionMessage>(MessangerMessage.PerformSecondaryAction, PerformSecondaryAction);
        Messenger.RemoveListener<CancelActionMessage>(MessangerMessage.CancelAction, CancelAction);
        Messenger.RemoveListener<CellChangedMessage>(MessangerMessage.TerrainCellChanged, CellChanged);
        Messenger.RemoveListener<CurrentStructureChangedMessage>(MessangerMessage.CurrentStructureChanged, CurrentStructureChanged);
        Messenger.Broadcast(MessangerMessage.ObjectPlacementAreaSetState, new SetStateMessage<bool>(false));
        Messenger.Broadcast(MessangerMessage.CommandBorderSetState, new SetStateMessage<bool>(false));

        // Destroys the preview so it does not stay in the scene after this state is left.
        if (StructureGhost != null)
        {
            ObjectUtils.Destroy(StructureGhost);
        }
    }

    private void CurrentStructureChanged(CurrentStructureChangedMessage message)
    {
        this.UpdateStructureGhostAndOrdersMenu();
    }

    private void CellChanged(CellChangedMessage message)
    {
        this.UpdateStructureGhostAndOrdersMenu();
    }

    /// <summary>
    /// Works in two modes. If the selector's structure differs from CurrentStructure, the old ghost
    /// is destroyed, a new ghost and the menu caption are built, and nothing is positioned on that
    /// call. Otherwise the existing ghost is shown at the current cell centre with the selector's
    /// orientation, or hidden when the cell is not available. For example, after a structure change
    /// the new ghost gets its position on the next TerrainCellChanged or CurrentStructureChanged
    /// call.
    /// </summary>
    void UpdateStructureGhostAndOrdersMenu()
    {
        var gameRoot = GameRoot.Instance;
        var currentStructure = gameRoot.StructureSelector.CurrentStructure;

        if (currentStructure != CurrentStructure)
        {
            this.CurrentStructure = currentStructure;

            if (StructureGhost != null)
                ObjectUtils.Destroy(StructureGhost);


            if (CurrentStructure != null)
            {
                IStructurePrebuildData prebuildData;
                // If this yields no ghost, later calls return early at the StructureGhost null
                // check.
                this.StructureGhost = StructureUtils.ExtractAndGenerateStructureGhost(
                    this.CurrentStructure, out prebuildData);

                if (prebuildData != null)
                {
                    this.PlacingOrdersMenuModel.CaptionOrdersMenuItem.Text = prebuildData.Name;
                }
                else
                {
                    // A structure without prebuild data gets no caption text.
                    this.PlacingOrdersMenuModel.CaptionOrdersMenuItem.Text = null;
                }
            }
        }
        else
        {
            // Without a ghost there is nothing to show or move.
            if (StructureGhost == null)
                return;

            //Update
            bool isPlacementValid = gameRoot.IsCellAvailable;

            if (isPlacementValid)
            {
                StructureGhost.SetActive(true);
            }
            else
            {
                // The ghost is hidden instead of destroyed, so moving back onto an available cell
                // shows it again without a rebuild.
                StructureGhost.SetActive(false);
                return;
            }

            Cell cell = gameRoot.CurrentCell;
            Vector3 position;

            // IsCellAvailable was true above, so a cell without a centre point is treated as
            // inconsistent and raised as a GameException.
            if (!gameRoot.TerrainGrid.GetCellCenterPoint(cell, out position))
            {
                throw new GameException(string.Format("Error cell should be valid in here Cell {0} is considered {1}",
                    cell, isPlacementValid));
            }

            Quaternion rotation =
                StructureUtils.StructureOrientationToRoatation(gameRoot.StructureSelector.StructureOrientation);

            StructureGhost.transform.position = position;
            StructureGhost.transform.rotation = rotation;
        }
    }

    /// <summary>
    /// Handles the primary action. A structure with prebuild data is placed through GridSystem only
    /// when the cell is available and IsPlacementValid accepts the cell and orientation. Anything
    /// else is spawned where a ray from the mouse hits NoStucturesPlacingLayer. Only a successful
    /// grid placement resets the orientation and plays the construction sound.
    /// </summary>
    private void PerformAction(PerformActionMessage message)
    {
        GameRoot gameRoot = GameRoot.Instance;
        GameObject structureGameObject = gameRoot.StructureSelector.CurrentStructure;

        if (structureGameObject == null)
            throw new System.NullReferenceException("StructureSelector.CurrentStructure is NULL");

        Cell cell = gameRoot.CurrentCell;
        Vector3 position;

        // In the free-placement branch this position is replaced by the raycast hit point.
        GameRoot.Instance.TerrainGrid.GetCellCenterPoint(cell, out position);

        IStructurePrebuildData prebuildData = StructureUtils.ExtractStructurePrebuildData(structureGameObject);

        StructureOrientation orientation = gameRoot.StructureSelector.StructureOrientation;
        GridSystem gridSystem = gameRoot.GridSystem;

        bool placeSuccessful = false;
        if (prebuildData != null)
        {
            if (!gameRoot.IsCellAvailable)
                return;

            IStructure placedStructure = null;

            if (gridSystem.IsPlacementValid(prebuildData, cell, orientation))
            {
                placedStructure = gridSystem.PlaceStructure(prebuildData, cell, orientation);
                placeSuccessful = true;
            }
		}
		else
		{
            Vector3 mousePosition = Input.mousePosition;
            Ray ray = GameRoot.Instance.CameraManager.MainCamera.Value.ScreenPointToRay(mousePosition);

            RaycastHit hitInfo;
            // NoStucturesPlacingLayer is the layer mask, so only colliders on those layers count
            // as ground. A miss places nothing.
            bool success = Physics.Raycast(ray, out hitInfo, Mathf.Infinity, NoStucturesPlacingLayer);

            if (success)
            {
                position = hitInfo.point;
            }
            else
            {
                //Invalid placement:
                return;
            }

            // Collectibles spawn 2 units above the hit point (i = 0 gives position + up * 2 * 1)
            // and are set to full growth. The method then returns without sound.
            if (structureGameObject.GetComponent(typeof(CollectibleObjectComponent)) != null)
            {
                int repeatCount = 1;

                for (int i = 0; i < repeatCount; i++)
                {
                    GameObject objectCollectible = UnityEngine.Object.Instantiate(
                        structureGameObject, position + Vector3.up * 2.0f * (i + 1), Quaternion.identity) as GameObject;

                    CollectibleObjectComponent collectibleObjectComponent =
                        objectCollectible.GetComponent<CollectibleObjectComponent>();

                    IGrowable growable = collectibleObjectComponent.CollectibleObject as IGrowable;

                    if (growable != null)
                    {
                        growable.SetGrowthRatio(1.0f);
                    }
                }
                return;
            }

            // Other objects spawn 1 unit above the hit point with identity rotation.
            for (int i = 0; i < 1; i++)
            {
                GameObject structureObject = UnityEngine.Object.Instantiate(
                    structureGameObject, position + Vector3.up, Quaternion.identity) as GameObject;
            }
        }

        //Play sound, reset orientation
        if (placeSuccessful)
        {
            // The orientation is reset after each grid placement, so the next placement starts
            // from smallestAngle.
            gameRoot.StructureSelector.ChangeStructureOrientation(StructureOrientation.smallestAngle);

            SoundInfo soundInfo = new SoundInfo(SoundName.ConstructionPlace,true);
            soundInfo.IgnoreTimeScale = true;
            
            GameRoot.Instance.SoundManager.PlaySound(soundInfo);
        }
    }

    private void PerformSecondaryAction(PerformActionMessage message)
    {
        // The secondary action asks for a counter-clockwise rotation of the prebuilt structure
        // through a broadcast instead of changing the selector directly.
        Messenger.Broadcast(MessangerMessage.RotatePrebuildStructure, new RotationMessage(RotationDirection.CCW));
    }

    public void CancelAction(CancelActionMessage message)
    {
        // Clears GameRoot's UserControlState on cancel. PerformAction never does this, so placing
        // continues after each placement.
        GameRoot.Instance.UserControlState = null;
    }
}
