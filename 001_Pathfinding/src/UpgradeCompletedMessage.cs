/// <summary>
/// Carries the UpgradeTimeBasedProgressState of a finished upgrade, stored as given without a null
/// check.
/// </summary>
public class UpgradeCompletedMessage 
{
    #region Properties

    #region Upgrade
    public UpgradeTimeBasedProgressState Upgrade { get; protected set; }
    #endregion Upgrade

    #endregion Properties

    #region Constructors

    #region UpgradeCompletedMessage
    public UpgradeCompletedMessage(UpgradeTimeBasedProgressState upgrade)
    {
        Upgrade = upgrade;
    }
    #endregion UpgradeCompletedMessage

    #endregion Constructors

}
