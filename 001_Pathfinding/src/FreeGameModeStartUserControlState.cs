/*
 * Runs a one-off placement step: it selects a given structure, shows its ghost and a subtitle, and
 * waits for the player to place it through GridSystem. The cursor switches between the valid and
 * invalid cursors depending on whether the pointed cell is within range of a command, unless the
 * structure may be placed outside range. A successful placement plays the given sound, clears
 * GameRoot's control state and then invokes OnStructurePlaced with the new structure. A failed
 * attempt plays the order-error sound and stays in this state. Enter and Exit subscribe and
 * unsubscribe the same four messages, and Exit also clears the subtitle.
 */
using System;
using UnityEngine;

public class FreeGameModeStartUserControlState : IUserControlState
{
    /// <summary>
    /// Prebuild data of the selected structure, cached on Enter and on each structure change. Null
    /// means nothing is selected or the structure has no prebuild data, and it switches off the
    /// range checks.
    /// </summary>
    IStructurePrebuildData prebuildData;

    /// <summary>
    /// startText is shown as a cutscene subtitle on Enter. onStructurePlaced may be null.
    /// </summary>
    public FreeGameModeStartUserControlState(GameObject structureToPlace, GameCursor validPlaceCursor,
        GameCursor invalidPlaceCursor, SoundName placingSoundName, string startText, Action<IStructure> onStructurePlaced)
    {
        ValidPlaceCursor = validPlaceCursor;
        InvalidPlaceCursor = invalidPlaceCursor;
        PlacingSoundName = placingSoundName;
        StructureToPlace = structureToPlace;
        OnStructurePlaced = onStructurePlaced;
        StartText = startText;
    }
    #region
    GameObject CurrentStructure { get; set; }
    GameObject StructureGhost { get; set; }
    GameCursor ValidPlaceCursor { get; set; }
    GameCursor InvalidPlaceCursor { get; set; }
    PlacingOrdersMenuModel PlacingOrdersMenuModel { get; set; }
    SoundName PlacingSoundName { get; set; }
    GameObject StructureToPlace { get; set; }
    string StartText { get; set; }
    Action<IStructure> OnStructurePlaced { get; set; }
    #endregion

    public void Enter()
    {
        // The HUD is cinematic during this step. No CancelAction listener is registered, so within
        // this class the state is left only by a successful placement.
        Messenger.Broadcast(MessangerMessage.SetHUDState, new SetStateMessage<HUDState>(HUDState.Cinematic));
        Messenger.AddListener<PerformActionMessage>(MessangerMessage.PerformAction, PerformAction);
        Messenger.AddListener<PerformActionMessage>(MessangerMessage.PerformSecondaryAction, PerformSecondaryAction);
        Messenger.AddListener<CellChangedMessage>(MessangerMessage.TerrainCellChanged, CellChanged);
        Messenger.AddListener<CurrentStructureChangedMessage>(MessangerMessage.CurrentStructureChanged, CurrentStructureChanged);
        Messenger.Broadcast(MessangerMessage.ObjectPlacementAreaSetState, new SetStateMessage<bool>(true));
        Messenger.Broadcast(MessangerMessage.CommandBorderSetState, new SetStateMessage<bool>(true));

        this.PlacingOrdersMenuModel = new PlacingOrdersMenuModel(false);
        IOrdersMenuModelProvider menuModelProvider = new OrdersMenuModelProvider(null, this.PlacingOrdersMenuModel);
        Messenger.Broadcast(MessangerMessage.OrdersMenuModelProviderChanged,
            new ValueChangedMessage<IOrdersMenuModelProvider>(menuModelProvider));


        // Caches data for whatever is selected before the switch to StructureToPlace below.
        if (GameRoot.Instance.StructureSelector.CurrentStructure != null)
        {
            this.prebuildData =
            StructureUtils.ExtractStructurePrebuildData(GameRoot.Instance.StructureSelector.CurrentStructure);
            this.CurrentStructure = GameRoot.Instance.StructureSelector.CurrentStructure;
        }

        this.UpdateCursor();
        this.UpdateStructureGhostAndOrdersMenu(true);

        // StructureToPlace is selected after the cursor and ghost updates, so those first reflect
        // the previous selection. The CurrentStructureChanged listener registered above refreshes
        // prebuildData, cursor and ghost when that message arrives.
        GameRoot.Instance.StructureSelector.ChangeStructure(this.StructureToPlace, StructureOrientation.smallestAngle);
        SetSubtitleText(StartText);
    }

    public void Exit()
    {
        Messenger.Broadcast(MessangerMessage.OrdersMenuModelProviderChanged, new ValueChangedMessage<IOrdersMenuModelProvider>(null));
        Messenger.RemoveListener<PerformActionMessage>(MessangerMessage.PerformAction, PerformAction);
        Messenger.RemoveListener<PerformActionMessage>(MessangerMessage.PerformSecondaryAction, PerformSecondaryAction);
        Messenger.RemoveListener<CellChangedMessage>(MessangerMessage.TerrainCellChanged, CellChanged);
        Messenger.RemoveListener<CurrentStructureChangedMessage>(MessangerMessage.CurrentStructureChanged, CurrentStructureChanged);
        Messenger.Broadcast(MessangerMessage.ObjectPlacementAreaSetState, new SetStateMessage<bool>(false));
        Messenger.Broadcast(MessangerMessage.CommandBorderSetState, new SetStateMessage<bool>(false));

        if (StructureGhost != null)
        {
            ObjectUtils.Destroy(StructureGhost);
        }

        // Empties the subtitle set by Enter.
        SetSubtitleText(string.Empty);
    }

    /// <summary>
    /// Writes directly to the CutsceneSubtitles GUI model, replacing whatever subtitle is shown at
    /// the time.
    /// </summary>
    private void SetSubtitleText(string text)
    {
        var textModel = GameRoot.Instance.GUIModelsManager.GetModel(GameGUIModels.CutsceneSubtitles);
        TextBinding textBinding = textModel.GetBinding<ITextBinding>() as TextBinding;                
        textBinding.Text = text;       
    }

    /// <summary>
    /// Starts from the valid cursor and checks range only when prebuild data requires it and the
    /// pointer is not over GUI. In that case a cell without a centre gives the invalid cursor, and
    /// a cell with a centre is valid only if some command's IsPointInRange accepts that centre. For
    /// example, with three commands where only the second covers the point, the loop stops at the
    /// second and picks the valid cursor.
    /// </summary>
    private void UpdateCursor()
    {
        GameCursor cursor = this.ValidPlaceCursor;
        if (prebuildData != null)
        {            
            if (GameRoot.Instance.IsOnGUI == false && prebuildData.CanBePlacedOutsideRange == false)
            {
                Cell cell = GameRoot.Instance.CurrentCell;

                Vector3 cellCenterPoint;

                if (GameRoot.Instance.TerrainGrid.GetCellCenterPoint(cell, out cellCenterPoint))
                {
                    ICommand[] commands =  GameRoot.Instance.StructuresCollection.GetCommands();

                    cursor = this.InvalidPlaceCursor;

                    foreach (var command in commands)
                    {
                        if (command.IsPointInRange(cellCenterPoint))
                        {
                            cursor = this.ValidPlaceCursor;
                            break;
                        }
                    }

                }
                else {
                    cursor = this.InvalidPlaceCursor;
                }
            }            
        }

        GameRoot.Instance.CursorsManager.SetCursor(cursor);
    }

    /// <summary>
    /// Re-reads the prebuild data on every selection change, and clears it when nothing is
    /// selected, before the cursor and ghost are rebuilt.
    /// </summary>
    private void CurrentStructureChanged(CurrentStructureChangedMessage message)
    {
        if (GameRoot.Instance.StructureSelector.CurrentStructure != null)
        {
            this.prebuildData =
            StructureUtils.ExtractStructurePrebuildData(GameRoot.Instance.StructureSelector.CurrentStructure);
        }
        else
        {
            this.prebuildData = null;
        }

        this.UpdateCursor();
        this.UpdateStructureGhostAndOrdersMenu(true);
    }

    private void CellChanged(CellChangedMessage message)
    {
        // A cell change never rebuilds the ghost; it only moves or hides it.
        this.UpdateCursor();
        this.UpdateStructureGhostAndOrdersMenu(false);
    }

    /// <summary>
    /// With rebuildGhost set and a structure selected, the old ghost is destroyed, a new one is
    /// instantiated from prebuildData.GhostPrefab when both exist, and the caption is refreshed.
    /// Then, rebuilt or not, the ghost is shown at the current cell centre with the selector's
    /// orientation, or hidden when the cell is unavailable. Unlike the designer state, a rebuilt
    /// ghost is positioned in the same call.
    /// </summary>
    void UpdateStructureGhostAndOrdersMenu(bool rebuildGhost)
    {
        var gameRoot = GameRoot.Instance;
        var currentStructure = gameRoot.StructureSelector.CurrentStructure;


        if (rebuildGhost && currentStructure != null)
        {
            this.CurrentStructure = currentStructure;

            if (StructureGhost != null)
                ObjectUtils.Destroy(StructureGhost);

            if (prebuildData != null)
            {
                // A structure without a ghost prefab gets no preview, and the update below then
                // returns early.
                if (this.prebuildData.GhostPrefab != null)
                {
                    this.StructureGhost = UnityEngine.Object.Instantiate(
                        this.prebuildData.GhostPrefab) as GameObject;
                }
            }

            if (CurrentStructure != null)
            {
                if (prebuildData != null)
                {
                    this.PlacingOrdersMenuModel.CaptionOrdersMenuItem.Text = prebuildData.Name;
                }
                else
                {
                    this.PlacingOrdersMenuModel.CaptionOrdersMenuItem.Text = null;
                }
            }
        }
        if(StructureGhost == null) 
            return;

        //Update
        bool isPlacementValid = gameRoot.IsCellAvailable;

        if (isPlacementValid)
        {
            StructureGhost.SetActive(true);
        }
        else
        {
            StructureGhost.SetActive(false);
            return;
        }

        Cell cell = gameRoot.CurrentCell;
        Vector3 position;

        // IsCellAvailable was true, so a cell with no centre point is reported as a GameException.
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

    /// <summary>
    /// Handles the primary action. It first requires an available cell. For range-limited
    /// structures it also requires a command whose range covers the cell centre, and otherwise
    /// plays the order-error sound and returns. Actual placement happens only for structures with
    /// prebuild data that GridSystem accepts for this cell and orientation.
    /// </summary>
    private void PerformAction(PerformActionMessage message)
    {
        GameRoot gameRoot = GameRoot.Instance;

        if (!gameRoot.IsCellAvailable)
            return;

        GameObject structureGameObject = gameRoot.StructureSelector.CurrentStructure;

        if (structureGameObject == null)
            throw new System.NullReferenceException("StructureSelector.CurrentStructure is NULL");

        Cell cell = gameRoot.CurrentCell;
        Vector3 position;

        // This centre point serves both for the range test and as the spawn base for objects
        // without prebuild data.
        GameRoot.Instance.TerrainGrid.GetCellCenterPoint(cell, out position);

        // Mirrors the range test in UpdateCursor, here applied to the cell centre.
        if (prebuildData != null && !prebuildData.CanBePlacedOutsideRange)
        {
            ICommand[] commands = gameRoot.StructuresCollection.GetCommands();

            bool valid = false;

            foreach (var command in commands)
            {
                if (command.IsPointInRange(position))
                {

                    valid = true;
                    break;
                }
            }

            if (valid == false)
            {
                SoundInfo soundInfo = new SoundInfo(SoundName.OrderError,true);
                soundInfo.IgnoreTimeScale = true;
                
                GameRoot.Instance.SoundManager.PlaySound(soundInfo);
                return;
            }

        }


        StructureOrientation orientation = gameRoot.StructureSelector.StructureOrientation;
        GridSystem gridSystem = gameRoot.GridSystem;

        IStructure placedStructure = null;
        if (prebuildData != null)
        {
            if (gridSystem.IsPlacementValid(prebuildData, cell, orientation))
            {
                placedStructure = gridSystem.PlaceStructure(prebuildData, cell, orientation);
            }
        }
        else
        {
            // Objects without prebuild data are spawned directly. Collectibles appear 2 units
            // above the cell centre at full growth and the method returns; other objects appear 1
            // unit above.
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

            for (int i = 0; i < 1; i++)
            {
                GameObject structureObject = UnityEngine.Object.Instantiate(
                    structureGameObject, position + Vector3.up, Quaternion.identity) as GameObject;
            }
        }

        //Play sound, leave placing state
        if (placedStructure != null)
        {
            // The orientation is reset so the next placement starts from smallestAngle.
            gameRoot.StructureSelector.ChangeStructureOrientation(StructureOrientation.smallestAngle);

            SoundInfo soundInfo = new SoundInfo(PlacingSoundName,true);
            soundInfo.IgnoreTimeScale = true;
            
            GameRoot.Instance.SoundManager.PlaySound(soundInfo);

            // The control state is cleared before the callback runs, so a state set by
            // OnStructurePlaced is not overwritten by this assignment.
            gameRoot.UserControlState = null;

            if (OnStructurePlaced != null)
                OnStructurePlaced(placedStructure);
        }
        else
        {
            // Reached when GridSystem rejected the placement or nothing was placed through it. The
            // state stays active for another try.
            SoundInfo soundInfo = new SoundInfo(SoundName.OrderError,true);
            soundInfo.IgnoreTimeScale = true;
            
            GameRoot.Instance.SoundManager.PlaySound(soundInfo);
        }
    }

    private void PerformSecondaryAction(PerformActionMessage message)
    {
        // The secondary action asks for a counter-clockwise rotation of the prebuilt structure.
        Messenger.Broadcast(MessangerMessage.RotatePrebuildStructure, new RotationMessage(RotationDirection.CCW));
    }

}
