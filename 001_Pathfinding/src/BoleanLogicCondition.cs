/*
 * Combines two boolean value objects into one result with Or, And or Xor, and exposes it as
 * IsFulfilled. The constructor subscribes to both inputs' ValueChanged events and computes the
 * first result. After that, every change to either input recomputes it, so IsFulfilled follows the
 * inputs without polling.
 */
using System;
using UnityEngine;

public class BoleanLogicCondition : ICondition
{
    public enum BoleanOperator
    {
        Or,
        And,
        Xor
    }

    public BoleanOperator Operator { get; set; }

    public IValueObject<bool> IsFulfilled { get; protected set; }
    public IValueObject<bool> IsFulfilledA { get; protected set; }
    public IValueObject<bool> IsFulfilledB { get; protected set; }

    public BoleanLogicCondition(IValueObject<bool> isFulfilledA, IValueObject<bool> isFulfilledB, BoleanLogicCondition.BoleanOperator opr)
    {
        this.Operator = opr;
        if (isFulfilledA == null)
        {
            throw new System.ArgumentNullException("isFulfilledA");
        }
        this.IsFulfilledA = isFulfilledA;
        this.IsFulfilledA.ValueChanged += IsFulfilledAB_ValueChanged;
        if (isFulfilledB == null)
        {
            throw new System.ArgumentNullException("isFulfilledB");
        }

        this.IsFulfilledB = isFulfilledB;
        this.IsFulfilledB.ValueChanged += IsFulfilledAB_ValueChanged;
        // IsFulfilled must exist before UpdateIsFulfilled runs, because that method writes into it
        // through a cast to ValueObject<bool>.
        this.IsFulfilled = new ValueObject<bool>(this, true);
        UpdateIsFulfilled();
    }

    /// <summary>
    /// Runs whenever input A or input B reports a value change.
    /// </summary>
    void IsFulfilledAB_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        UpdateIsFulfilled();
    }

    void UpdateIsFulfilled()
    {
        // Setting Operator alone does not recompute anything; a new operator takes effect at the
        // next input change. Example: with A true and B true, And gives true, Or gives true and
        // Xor gives false.
        switch (Operator)
        {
            case BoleanOperator.And:
                bool isAnd = IsFulfilledA.Value && IsFulfilledB.Value;
                ((ValueObject<bool>)IsFulfilled).SetByPassReadOnly(isAnd);
                break;
            case BoleanOperator.Or:
                bool isOr =IsFulfilledA.Value || IsFulfilledB.Value;
                ((ValueObject<bool>)IsFulfilled).SetByPassReadOnly(isOr);
                break;
            case BoleanOperator.Xor:
                bool isXor = IsFulfilledA.Value ^ IsFulfilledB.Value;
                ((ValueObject<bool>)IsFulfilled).SetByPassReadOnly(isXor);
                break;
        }
    }
}
