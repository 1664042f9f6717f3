/*
 * Event data carrying the new value after a change.
 */
using System;

public class ValueChangedEventArgs<T> : EventArgs
{
    public ValueChangedEventArgs(T val)
    {
        Value = val;
    }

    public T Value { get; protected set; }
}
