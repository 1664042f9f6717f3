/// <summary>
/// Class for special cost, which needs to pay or fill it. If it's not pay - cost condition be false.
/// </summary>
public class Cost : ICondition, ICost
{
    /// <summary>
    /// Read-only to outside callers; subclasses set it through SetByPassReadOnly.
    /// </summary>
    protected ValueObject<bool> isFulfilled;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public Cost()
    {
        // Starts as true, so a plain Cost is always payable.
        isFulfilled = new ValueObject<bool>(this, true);
    }

    /// <summary>
    /// Condition to pay.
    /// </summary>
    public IValueObject<bool> IsFulfilled
    {
        get { return isFulfilled; }
    }

    /// <summary>
    /// Pay cost with current items.
    /// </summary>
    public void Pay()
    {
        OnPay();
    }

    /// <summary>
    /// Return current cost payment.
    /// </summary>
    public void Repay()
    {
        OnRepay();
    }

    /// <summary>
    /// Override method to implement item payment and additional conditions that aren't useful for ISetCondition.
    /// </summary>
    protected virtual void OnPay()
    {
        // Subclasses call this first, so paying an unaffordable cost throws before any resource is
        // taken.
        if (!IsFulfilled.Value)
            throw new GameException("Payment was not possible!");
    }

    /// <summary>
    /// Override method to implement item repayment and additional conditions that aren't useful for ISetCondition.
    /// </summary>
    protected virtual void OnRepay()
    { }
}
