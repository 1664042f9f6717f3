/*
 * Wraps an existing boolean value object as a condition without computing anything; a null
 * argument throws ArgumentNullException.
 */
using System;
using UnityEngine;

#region Conditions

public class Condition : ICondition
{
    public Condition(IValueObject<bool> isFulfilled)
    {
        if (isFulfilled == null)
        {
            throw new System.ArgumentNullException("isFulfilled");
        }
        this.IsFulfilled = isFulfilled;
    }

    public IValueObject<bool> IsFulfilled { get; protected set; }

}
#endregion
