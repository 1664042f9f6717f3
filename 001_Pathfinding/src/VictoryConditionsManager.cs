/// <summary>
/// Victory conditions manager.
/// </summary>
public class VictoryConditionsManager : IVictoryConditionsManager {

    #region Fields

    private ValueObject<IObjective> victoryCondition;

    #endregion

    #region Constructors and destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="VictoryConditionsManager"/>
    /// class.
    /// </summary>
    public VictoryConditionsManager() {
        // The manager is the owner of the value; every change reattaches the state listener.
        victoryCondition = new ValueObject<IObjective>(this, false);
        VictoryCondition.ValueChanged += VictoryCondition_ValueChanged;
    }

    #endregion

    #region Properties

    private bool EndingVictoryConditionShowed { get; set; }

    #endregion

    #region IVictoryConditionsManager implementation

    public IValueObject<IObjective> VictoryCondition {
        get {
            return victoryCondition;
        }
    }

    #endregion

    #region Event handling

    /// <summary>
    /// Victory condition value changed method.
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="args">Arguments for the event.</param>
    private void VictoryCondition_ValueChanged(object sender, ValueChangedEventArgs<IObjective> args) {
        // The old objective is unsubscribed first so its later state changes cannot end the game.
        if(PreviousVictoryCondition != null) {
            PreviousVictoryCondition.ObjectiveStateChanged -= VictoryCondition_VictoryConditionStateChanged;
        }

        PreviousVictoryCondition = args.Value;

        if(args.Value != null) {
            args.Value.ObjectiveStateChanged += VictoryCondition_VictoryConditionStateChanged;
        }
        CheckVictoryCondition();
    }

    /// <summary>
    /// Victory condition state changed method.
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="args">Arguments for the event.</param>
    private void VictoryCondition_VictoryConditionStateChanged(object sender, ValueChangedEventArgs<ObjectiveState> args) {
        CheckVictoryCondition();
    }

    #endregion

    #region Helper methods

    /// <summary>
    /// Check victory condition
    /// </summary>
    private void CheckVictoryCondition() {
        // The game-ended message is broadcast at most once; after victory or defeat, later changes
        // and new objectives are ignored.
        if(VictoryCondition.Value == null || EndingVictoryConditionShowed) {
            return;
        }

        switch(VictoryCondition.Value.VictoryConditionState) {
            case ObjectiveState.Failed:
                EndingVictoryConditionShowed = true;
                Messenger.Broadcast(MessangerMessage.GameEnded, new GameEndedMessage(ObjectiveState.Failed));
                break;
            case ObjectiveState.Victory:
                EndingVictoryConditionShowed = true;
                Messenger.Broadcast(MessangerMessage.GameEnded, new GameEndedMessage(ObjectiveState.Victory));
                break;
            default:
                // nothing of interest
                break;
        }
    }

    #endregion

    private IObjective PreviousVictoryCondition { get; set; }
}
