/// <summary>
/// Lets the player delete structures. While the state is active, each primary action destroys the
/// GameObject of the structure occupying the current grid cell, provided the cell is available and
/// holds one. A cancel leaves the state by clearing GameRoot's UserControlState.
/// </summary>
public class StructureRemoverUserControlState : IUserControlState {
    #region IUserControlState Members

    public StructureRemoverUserControlState() {

    }

    public void Enter() {
        Messenger.AddListener<PerformActionMessage>(MessangerMessage.PerformAction, PerformAction);
        Messenger.AddListener<CancelActionMessage>(MessangerMessage.CancelAction, CancelAction);

        GameRoot.Instance.CursorsManager.SetCursor(GameCursor.Normal);
    }

    public void Exit() {
        Messenger.RemoveListener<PerformActionMessage>(MessangerMessage.PerformAction, PerformAction);
        Messenger.RemoveListener<CancelActionMessage>(MessangerMessage.CancelAction, CancelAction);
    }

    private void PerformAction(PerformActionMessage message) {
        var gameRoot = GameRoot.Instance;
        if(!gameRoot.IsCellAvailable) {
            return;
        }
        var gridSystem = gameRoot.GridSystem;
        var structure = gridSystem.GetStructureAt(gameRoot.CurrentCell);
        if(structure != null) {
            ObjectUtils.Destroy(structure.GameObject);
        }
    }

    public void CancelAction(CancelActionMessage message) {
        GameRoot.Instance.UserControlState = null;
    }

    #endregion
}
