/// <summary>
/// Reports the final ObjectiveState of a finished game. The constructor throws GameException for
/// Unresolved, so every instance holds a resolved state.
/// </summary>
public class GameEndedMessage
{
    #region Properties

    #region VictoryConditionState
    public ObjectiveState VictoryConditionState { get; protected set; }
    #endregion VictoryConditionState

    #endregion Properties

    #region Constructors

    #region GameEndedMessage
    public GameEndedMessage(ObjectiveState victoryConditionState)
    {
        // The check runs before assignment, so no instance with an Unresolved state is ever
        // created.
        if(victoryConditionState==ObjectiveState.Unresolved)
        {
            throw new GameException(" VictoryConditionState.Unresolved is not a valid state for GameEndedMessage");
        }
        VictoryConditionState = victoryConditionState;
    }
    #endregion GameEndedMessage

    #endregion Constructors
}
