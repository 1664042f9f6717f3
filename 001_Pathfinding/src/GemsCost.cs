/// <summary>
/// Class for creation gems cost.
/// </summary>
public class GemsCost : Cost
{
    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="gemsCost">cost in gems</param>
    public GemsCost(int gemsCost)
    {
        GemsCountCost = gemsCost;
        // Computed before subscribing, so the condition is right even if the amount never changes.
        RecalculateCondition();
        ResourcesManager resourceManager = GameRoot.Instance.ResourcesManager;
        // The handler stays attached to the gems amount; there is no removal here.
        resourceManager.GemsStorageManager.CurrentAmmount.ValueChanged += new System.EventHandler<ValueChangedEventArgs<int>>(GemsManager_CurrentAmmountChanged);
    }

    /// <summary>
    /// Count of gems cost.
    /// </summary>
    public int GemsCountCost { get; protected set; }

    /// <summary>
    /// On current gems changed event.
    /// </summary>
    private void GemsManager_CurrentAmmountChanged(object sender, ValueChangedEventArgs<int> args)
    {
        RecalculateCondition();
    }

    /// <summary>
    /// Calculate cost condition.
    /// </summary>
    private void RecalculateCondition()
    {
        ResourcesManager resourceManager = GameRoot.Instance.ResourcesManager;
        // Fulfilled when current gems are at least the cost; a cost of zero or less is always
        // fulfilled.
        isFulfilled.SetByPassReadOnly(resourceManager.GemsStorageManager.CurrentAmmount.Value >= GemsCountCost);
    }

    protected override void OnPay()
    {
        // Throws before subtracting if the gems do not cover the cost.
        base.OnPay();
        ResourcesManager resourceManager = GameRoot.Instance.ResourcesManager;
        resourceManager.GemsStorageManager.Sub(GemsCountCost);
    }

    protected override void OnRepay()
    {
        base.OnRepay();
        ResourcesManager resourceManager = GameRoot.Instance.ResourcesManager;
        // Adds the full cost back without checking a previous payment.
        resourceManager.GemsStorageManager.Add(GemsCountCost);
    }
}
