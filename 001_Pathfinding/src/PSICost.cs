/// <summary>
/// Class for creation psi cost.
/// </summary>
public class PSICost : Cost, ICondition, ICost, IPSICost
{
    /// <summary>
    /// Default construcotr.
    /// </summary>
    /// <param name="psiCost">psi cost</param>
    public PSICost(int psiCost)
    {
        PSIAmmountCost = psiCost;
        // Set before subscribing so the initial state does not depend on a first change event.
        RecalculateCondition();
        ResourcesManager resourceManager = GameRoot.Instance.ResourcesManager;
        // This handler is never removed in the shown code, so the cost keeps updating while the
        // PSI amount exists.
        resourceManager.PSIManager.CurrentAmmount.ValueChanged += new System.EventHandler<ValueChangedEventArgs<int>>(PSIManager_CurrentAmmountChanged);
    }
    /// <summary>
    /// PSI ammount cost.
    /// </summary>
    public int PSIAmmountCost { get; protected set; }

    /// <summary>
    /// On current PSI ammount event
    /// </summary>
    private void PSIManager_CurrentAmmountChanged(object sender, ValueChangedEventArgs<int> args)
    {
        RecalculateCondition();
    }
    /// <summary>
    /// Recalculate cost condition.
    /// </summary>
    private void RecalculateCondition()
    {
        ResourcesManager resourceManager = GameRoot.Instance.ResourcesManager;
        // Starts true and is ANDed with the single PSI check, so the result equals that check. 30
        // PSI against a cost of 30 is true.
        bool fulfilled = true;
        fulfilled &= resourceManager.PSIManager.CurrentAmmount.Value >= PSIAmmountCost;
        isFulfilled.SetByPassReadOnly(fulfilled);
    }

    protected override void OnPay()
    {
        // Throws before the subtraction if PSI is short.
        base.OnPay();
        ResourcesManager resourceManager = GameRoot.Instance.ResourcesManager;
        resourceManager.PSIManager.Sub(PSIAmmountCost);
    }

    protected override void OnRepay()
    {
        base.OnRepay();
        ResourcesManager resourceManager = GameRoot.Instance.ResourcesManager;
        // Returns the whole PSI cost, whether or not it was paid.
        resourceManager.PSIManager.Add(PSIAmmountCost);
    }
}
