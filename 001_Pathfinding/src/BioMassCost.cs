/// <summary>
/// Cost in bioMass count.
/// </summary>
public class BioMassCost : Cost
{
    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="bioMassCost">bioMass count</param>
    public BioMassCost(int bioMassCost)
    {
        BioMassCountCost = bioMassCost;
        RecalculateCondition();
        ResourcesManager resourceManager = GameRoot.Instance.ResourcesManager;
        // The cost keeps listening to the storage amount for as long as that amount lives; nothing
        // here removes the handler.
        resourceManager.BioMassStorageManager.CurrentAmmount.ValueChanged += new System.EventHandler<ValueChangedEventArgs<int>>(BioMassStorageManager_CurrentAmmountChanged);
    }

    /// <summary>
    /// Count of bioMass cost.
    /// </summary>
    public int BioMassCountCost { get; protected set; }

    /// <summary>
    /// On level's bioMass count change event.
    /// </summary>
    private void BioMassStorageManager_CurrentAmmountChanged(object sender, ValueChangedEventArgs<int> args)
    {
        RecalculateCondition();
    }

    /// <summary>
    /// Calculate cost condition.
    /// </summary>
    private void RecalculateCondition()
    {
        ResourcesManager resourceManager = GameRoot.Instance.ResourcesManager;
        // Affordable when the stored amount is at least the cost. With 40 stored, a cost of 50 is
        // false and a cost of 40 is true.
        isFulfilled.SetByPassReadOnly(resourceManager.BioMassStorageManager.CurrentAmmount.Value >= BioMassCountCost);
    }

    protected override void OnPay()
    {
        // Runs the affordability check before subtracting.
        base.OnPay();
        ResourcesManager resourceManager = GameRoot.Instance.ResourcesManager;
        resourceManager.BioMassStorageManager.GetSubtracted(BioMassCountCost);
    }

    protected override void OnRepay()
    {
        base.OnRepay();
        ResourcesManager resourceManager = GameRoot.Instance.ResourcesManager;
        // Gives back exactly the cost amount; the shown code does not check that it was paid.
        resourceManager.BioMassStorageManager.Add(BioMassCountCost);
    }
}
