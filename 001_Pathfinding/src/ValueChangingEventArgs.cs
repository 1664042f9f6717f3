/*
 * Event data carrying a value during a change; the value stays assignable.
 */
using System;

public class ValueChangingEventArgs<T> : EventArgs
{
    public ValueChangingEventArgs(T val)
    {
        Value = val;
    }

    public T Value { get; set; }
}
