/*
 * Generic bindable value with a change event.
 */
using UnityEngine;
using System;

public interface IValueBinding<T>
{
    event EventHandler<ValueChangedEventArgs<T>> ValueChanged;
    T Value { get; }
}
