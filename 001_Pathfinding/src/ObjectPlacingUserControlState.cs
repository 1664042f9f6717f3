/*
 * Runs the build mode in which the player places the structure picked in GameRoot's
 * StructureSelector onto the terrain grid. Enter subscribes to the action, cancel, cell-change and
 * structure-change messages. It also shows the placement area and command border and publishes an
 * orders menu whose caption names the structure; Exit undoes these and destroys the ghost. In
 * between, each cell change updates the cursor and moves a ghost copy to the cell center, and each
 * structure change re-extracts the prebuild data and rebuilds the ghost. A primary action checks
 * range, technology and grid placement, pays the technology costs and leaves the state by setting
 * UserControlState to null.
 */
using System;
using UnityEngine;

/// <summary>
/// State updates the current object placing
/// </summary>
public class ObjectPlacingUserControlState : IUserControlState {

    /// <summary>
    /// Prebuild data extracted from the selected structure prefab. It is null when no structure is
    /// selected; then the cursor skips the command range check and PerformAction spawns the prefab
    /// directly instead of placing a grid structure.
    /// </summary>
    private IStructurePrebuildData prebuildData;

    /// <summary>
    /// Initializes a new instance of the <see cref="ObjectPlacingUserControlState" /> class.
    /// </summary>
    public ObjectPlacingUserControlState(GameCursor validPlaceCursor, GameCursor invalidPlaceCursor, SoundName placingSoundName)
    {
        ValidPlaceCursor = validPlaceCursor;
        InvalidPlaceCursor = invalidPlaceCursor;
        PlacingSoundName = placingSoundName;
    }
    /// <summary>
    /// Prefab the ghost and caption were last built for; set in Enter and on each ghost rebuild.
    /// </summary>
    private GameObject CurrentStructure { get; set; }

    /// <summary>
    /// Preview instance that follows the current cell; it is created from prebuildData.GhostPrefab
    /// and destroyed on rebuild and on Exit.
    /// </summary>
    private GameObject StructureGhost { get; set; }

    private GameCursor ValidPlaceCursor { get; set; }
    private GameCursor InvalidPlaceCursor { get; set; }


    /// <summary>
    /// Created anew on every Enter; UpdateStructureGhostAndOrdersMenu writes its caption, so it
    /// must exist before that method runs.
    /// </summary>
    private PlacingOrdersMenuModel PlacingOrdersMenuModel { get; set; }

    private SoundName PlacingSoundName { get; set; }

    #region IUserControlState implementation

    public void Enter() {
        Messenger.AddListener <PerformActionMessage> (MessangerMessage.PerformAction, PerformAction);
        Messenger.AddListener <PerformActionMessage> (MessangerMessage.PerformSecondaryAction, PerformSecondaryAction);
        Messenger.AddListener <CancelActionMessage> (MessangerMessage.CancelAction, CancelAction);
        Messenger.AddListener<CellChangedMessage>(MessangerMessage.TerrainCellChanged, CellChanged);
        Messenger.AddListener<CurrentStructureChangedMessage>(MessangerMessage.CurrentStructureChanged, CurrentStructureChanged);

        Messenger.Broadcast(MessangerMessage.ObjectPlacementAreaSetState, new SetStateMessage<bool>(true));
        Messenger.Broadcast(MessangerMessage.CommandBorderSetState, new SetStateMessage<bool>(true));

        
        // Must be created before the UpdateStructureGhostAndOrdersMenu call below, which sets
        // CaptionOrdersMenuItem.Text on it.
        PlacingOrdersMenuModel = new PlacingOrdersMenuModel();
        var ordersMenuModelProvider = new OrdersMenuModelProvider(null, PlacingOrdersMenuModel);
        Messenger.Broadcast(MessangerMessage.OrdersMenuModelProviderChanged, new ValueChangedMessage<IOrdersMenuModelProvider>(ordersMenuModelProvider));
        // Prebuild data comes from the selection present at entry; later selection changes arrive
        // through CurrentStructureChanged.
        if(GameRoot.Instance.StructureSelector.CurrentStructure != null) {
            prebuildData = StructureUtils.ExtractStructurePrebuildData(GameRoot.Instance.StructureSelector.CurrentStructure);
            CurrentStructure = GameRoot.Instance.StructureSelector.CurrentStructure; 
        }
        UpdateCursor();
        // Passing true builds a ghost for the selection present at entry.
        UpdateStructureGhostAndOrdersMenu(true);
    }

    public void Exit() {
        // Clears the orders menu published in Enter before the listeners are removed.
        Messenger.Broadcast(MessangerMessage.OrdersMenuModelProviderChanged, new ValueChangedMessage<IOrdersMenuModelProvider>(null));
        Messenger.RemoveListener <PerformActionMessage> (MessangerMessage.PerformAction, PerformAction);
        Messenger.RemoveListener <PerformActionMessage> (MessangerMessage.PerformSecondaryAction, PerformSecondaryAction);
        Messenger.RemoveListener<CancelActionMessage>(MessangerMessage.CancelAction, CancelAction);
        Messenger.RemoveListener<CellChangedMessage>(MessangerMessage.TerrainCellChanged, CellChanged);
        Messenger.RemoveListener<CurrentStructureChangedMessage>(MessangerMessage.CurrentStructureChanged, CurrentStructureChanged);

        Messenger.Broadcast(MessangerMessage.ObjectPlacementAreaSetState, new SetStateMessage<bool>(false));
        Messenger.Broadcast(MessangerMessage.CommandBorderSetState, new SetStateMessage<bool>(false));

        if(StructureGhost != null) {
            ObjectUtils.Destroy(StructureGhost);
        }
    }

    /// <summary>
    /// Chooses the valid cursor unless a structure restricted to command range is selected and the
    /// pointer is not over the GUI. In that case the cursor is valid only when the current cell has
    /// a center point inside the range of at least one command. Example: with
    /// CanBePlacedOutsideRange false and no commands in the structures collection, the loop never
    /// matches and the invalid cursor is shown.
    /// </summary>
    private void UpdateCursor(){
        var cursor = ValidPlaceCursor;
        if(prebuildData != null && 
            GameRoot.Instance.IsOnGUI == false && 
            !prebuildData.CanBePlacedOutsideRange) {
            var currentCell = GameRoot.Instance.CurrentCell;
            Vector3 center;
            if(GameRoot.Instance.TerrainGrid.GetCellCenterPoint(currentCell, out center)) {
                var commands = GameRoot.Instance.StructuresCollection.GetCommands();
                // Assume invalid, and let any command whose range contains the cell center switch
                // it back.
                cursor = InvalidPlaceCursor;
                foreach(var command in commands) {
                    if(command.IsPointInRange(center)) {
                        cursor = ValidPlaceCursor;
                        break;
                    }
                }
            } else {
                // A cell without a center point is never a valid spot.
                cursor = InvalidPlaceCursor;
            }
        }
        GameRoot.Instance.CursorsManager.SetCursor(cursor);
    }

    /// <summary>
    /// Reads the selector directly rather than the message, then refreshes the cursor and rebuilds
    /// the ghost for the new selection.
    /// </summary>
    private void CurrentStructureChanged(CurrentStructureChangedMessage message) {
        if(GameRoot.Instance.StructureSelector.CurrentStructure != null) {
            prebuildData = StructureUtils.ExtractStructurePrebuildData(GameRoot.Instance.StructureSelector.CurrentStructure);
        } else {
            prebuildData = null;
        }
        UpdateCursor();
        UpdateStructureGhostAndOrdersMenu(true);
    }


    /// <summary>
    /// Cell moves only reposition and show or hide the existing ghost; rebuilding is left to
    /// structure changes.
    /// </summary>
    private void CellChanged(CellChangedMessage message) {
        UpdateCursor();
        UpdateStructureGhostAndOrdersMenu(false);
    }
    /// <summary>
    /// With rebuildGhost true and a structure selected, replaces the ghost with a new instance of
    /// the ghost prefab and sets the menu caption to the structure name. Every call then shows the
    /// ghost only over an available cell and moves it to that cell's center with the selector's
    /// current orientation.
    /// </summary>
    private void UpdateStructureGhostAndOrdersMenu(bool rebuildGhost) {
        var currentStructure = GameRoot.Instance.StructureSelector.CurrentStructure;
        if(rebuildGhost && currentStructure != null) {
            CurrentStructure = currentStructure;

            // if there is an existing ghost destroy it 
            if(StructureGhost != null) {
                ObjectUtils.Destroy(StructureGhost);
            }

            // create a new ghost instance
            if(prebuildData != null && prebuildData.GhostPrefab != null) {
                StructureGhost = MonoBehaviour.Instantiate(prebuildData.GhostPrefab) as GameObject;
            }

            if(CurrentStructure != null) {
                if(prebuildData != null) {
                    PlacingOrdersMenuModel.CaptionOrdersMenuItem.Text = prebuildData.Name;
                } else {
                    // Structures without prebuild data get an empty caption.
                    PlacingOrdersMenuModel.CaptionOrdersMenuItem.Text = null;
                }
            }
        }

        // if there still is no ghost return
        if(StructureGhost == null) {
            return;
        }

        var isCellAvailable = GameRoot.Instance.IsCellAvailable;
        if(isCellAvailable) {
            StructureGhost.SetActive(true);
        } else {
            StructureGhost.SetActive(false);
        }

        if(!isCellAvailable) {
            return;
        }

        // update the ghost transform
        var currentCell = GameRoot.Instance.CurrentCell;
        Vector3 cellCenter;

        // An available cell is expected to have a center point; if it does not, the game state is
        // treated as inconsistent and an exception is thrown.
        if(!GameRoot.Instance.TerrainGrid.GetCellCenterPoint(currentCell, out cellCenter)) {
            throw new GameException(string.Format("Error cell should be valid in here Cell {0} is considered {1}", currentCell, isCellAvailable));
        }

        // Rotation follows the selector orientation, which PerformSecondaryAction asks to change
        // through RotatePrebuildStructure.
        var structureRotation = StructureUtils.StructureOrientationToRoatation(GameRoot.Instance.StructureSelector.StructureOrientation);

        StructureGhost.transform.position = cellCenter;
        StructureGhost.transform.rotation = structureRotation;
    }

    /// <summary>
    /// Places the selected structure at the current cell. A click on an unavailable cell is
    /// ignored. A range-restricted structure plays the error sound when the cell center lies in no
    /// command's range, and an unfulfilled technology prerequisite stops without sound. A
    /// successful grid placement pays the technology costs, resets orientation, plays the placing
    /// sound and leaves the state. A rejected placement plays the error sound and keeps the state
    /// active for another try.
    /// </summary>
    private void PerformAction(PerformActionMessage message) {
        var gameRoot = GameRoot.Instance;
        if(!gameRoot.IsCellAvailable) {
            return;
        }

        var structurePrefab = gameRoot.StructureSelector.CurrentStructure;
        if(structurePrefab == null) {
            // Placing requires a selection; if none exists, the first click on an available cell
            // throws.
            throw new NullReferenceException("StructureSelector.CurrentStructure is NULL");
        }

        var currentCell = gameRoot.CurrentCell;
        Vector3 point;
        GameRoot.Instance.TerrainGrid.GetCellCenterPoint(currentCell,out point);

        if(prebuildData != null && !prebuildData.CanBePlacedOutsideRange) {
            var commands = gameRoot.StructuresCollection.GetCommands();
            bool isInRange = false;
            foreach(var command in commands) {
                if(command.IsPointInRange(point)) {
                    isInRange = true;
                    break;
                }
            }

            if(!isInRange) {
                var errorSount = new SoundInfo(SoundName.OrderError, true);
                errorSount.IgnoreTimeScale = true;
                GameRoot.Instance.SoundManager.PlaySound(errorSount);
                return;
            }
        }

        // Prerequisites are looked up only for prefabs carrying a TechnologyNameComponent; without
        // one there is nothing to check or pay.
        var nameComponent = structurePrefab.GetComponent<TechnologyNameComponent>();
        TechnologyPrerequisites technology = null;
        if(nameComponent != null ) {
            technology = gameRoot.TechnologyPrerequisitesManager.GetPrerequisites(nameComponent.technologyName);
        }

        var structureOrientation = gameRoot.StructureSelector.StructureOrientation;
        var gridSystem = gameRoot.GridSystem;
        var canPlaceObject = false;
        if(prebuildData != null) {
            if(technology != null && !technology.IsFulfilled.Value) {
                return;
            }
            IStructure structure = null;
            // Costs are paid only after PlaceStructure succeeds, so a rejected placement charges
            // nothing.
            if(gridSystem.IsPlacementValid(prebuildData, currentCell, structureOrientation)){
                structure = gridSystem.PlaceStructure(prebuildData, currentCell, structureOrientation);
                canPlaceObject = true;
                if(technology != null) {
                    var costs = technology.FindCosts();
                    foreach(var cost in costs) {
                        cost.Pay();
                    }
                }
            }
        } else {
            // Without prebuild data the prefab is spawned as a free object rather than a grid
            // structure. A collectible is dropped above the cell center at full growth, and the
            // method returns with no sound.
            if(structurePrefab.GetComponent<CollectibleObjectComponent>() != null) {
                // count is 1, so one collectible is spawned; i scales the drop height, giving 2
                // units above the center for the first.
                for(int i = 0, count = 1; i < count; i++) {
                    var spawnedCollectible = MonoBehaviour.Instantiate(
                        structurePrefab, point + Vector3.up * 2f * (i + 1), Quaternion.identity) as GameObject;
                    var collectibleObjectComponent = spawnedCollectible.GetComponent<CollectibleObjectComponent>();
                    var growableCollectible = collectibleObjectComponent.CollectibleObject as IGrowable;

                    if(growableCollectible != null) {
                        growableCollectible.SetGrowthRatio(1.0f);
                    }
                }
                return;
            } else {
                for(int i = 0, count = 1; i < count; i++) {
                    var obj = MonoBehaviour.Instantiate(
                        structurePrefab, point + Vector3.up, Quaternion.identity) as GameObject;
                }
            }
        }

        if(canPlaceObject) {
            // Resets orientation so the next placement starts from smallestAngle.
            gameRoot.StructureSelector.ChangeStructureOrientation(StructureOrientation.smallestAngle);

            var placingSound = new SoundInfo(PlacingSoundName, true);
            placingSound.IgnoreTimeScale = true;
            GameRoot.Instance.SoundManager.PlaySound(placingSound);

            // Setting UserControlState to null ends placement after a single successful build.
            gameRoot.UserControlState = null;
        } else {
            var orderError = new SoundInfo(SoundName.OrderError, true);
            orderError.IgnoreTimeScale = true;
            GameRoot.Instance.SoundManager.PlaySound(orderError);
        }
    }

    private void PerformSecondaryAction(PerformActionMessage message) {
        // Rotation is requested by message rather than applied here.
        Messenger.Broadcast(MessangerMessage.RotatePrebuildStructure, new RotationMessage(RotationDirection.CCW));
    }

    public void CancelAction(CancelActionMessage message) {
        // Leaves placement without building anything.
        GameRoot.Instance.UserControlState = null;
    }    

    #endregion
}
