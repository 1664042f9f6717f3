/*
 * Wraps a PSICost built in Awake from the inspector psi value, and forwards the cost amount,
 * fulfilment state, Pay and Repay to it. Cost stays null until Awake runs, so these members need
 * Awake to have run first.
 */
using System;
using UnityEngine;

/// <summary>
/// <para>Component implements a PSICost class</para>
/// </summary>
public class PSICostComponent : IConditionComponent, IPSICost
{
    #region Public properties

    public int psi;

    public PSICost Cost { get; protected set;}
    
    public int PSIAmmountCost { get { return this.Cost.PSIAmmountCost;} }

    public override IValueObject<bool> IsFulfilled { get { return this.Cost.IsFulfilled; } }

    #endregion
    
    #region MonoBehaviours

    private void Awake()
    {
        // Zero is accepted; only negative amounts are rejected.
        if (this.psi < 0)
        {
            throw new ArgumentOutOfRangeException("psi", "Has to be grater or equal 0");
        }
        this.Cost = new PSICost(this.psi);
    }

    #endregion

    #region Public methods
    
    public void Pay()
    {
        this.Cost.Pay();
    }
    
    public void Repay()
    {
        this.Cost.Repay();
    }

    #endregion
}
