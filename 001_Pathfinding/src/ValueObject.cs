/*
 * An observable value with an owner and a read-only flag. The public setter throws when read-only,
 * while SetByPassReadOnly always writes.
 */
using System;
using System.Collections.Generic;
public class ValueObject<T> : IValueObject<T>
{
    private T val;

    public ValueObject(object owner, bool readOnly)
    {
        Owner = owner;
        ReadOnly = readOnly;
    }

    #region IValueObject members

    public event EventHandler<ValueChangedEventArgs<T>> ValueChanged;

    public object Owner { get; protected set; }

    public bool ReadOnly { get; protected set; }

    public T Value
    {
        get { return val; }
        set
        {
            if (ReadOnly)
                throw new ReadOnlyException("Value");
            SetByPassReadOnly(value);
        }
    }
    public void SetByPassReadOnly(T newValue)
    {
        // Under the default equality comparer, an equal value is ignored, so ValueChanged fires
        // only on a real change.
        if (EqualityComparer<T>.Default.Equals(val, newValue))
            return;

        val = newValue;
        if (ValueChanged != null)
            ValueChanged.Invoke(this, new ValueChangedEventArgs<T>(val));
    }
    #endregion
}
