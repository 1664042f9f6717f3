/// <summary>
/// Upgrade button orders menu item
/// </summary>
public class StructureTimeBasedUpgradeButtonOrdersMenuItem : AutoPayButtonOrdersMenuItem
{
    #region Constructors and destructors

    /// <summary>
    /// Takes both the technology name and the GUI model from the time-based progress state. The
    /// base then wires payment and the tool tip.
    /// </summary>
    public StructureTimeBasedUpgradeButtonOrdersMenuItem(TechnologyConditionTimeBasedProgressState technologyConditionProgress) :
        base(OrdersMenuGUIModels.OrdersMenuUpgade, technologyConditionProgress.TechnologyName, technologyConditionProgress.GetGUIModel())
    {
        TechnologyConditionTimeBasedProgressState = technologyConditionProgress;
    }
    #endregion

    #region Private properties

    private TechnologyConditionTimeBasedProgressState TechnologyConditionTimeBasedProgressState { get; set; }


    #endregion
}
