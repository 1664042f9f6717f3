/*
 * Settable, observable value that knows its owner and may be read-only.
 */
using UnityEngine;
using System;

public interface IValueObject<T>
{
	event EventHandler<ValueChangedEventArgs<T>> ValueChanged;

	object Owner { get; }
	bool ReadOnly { get; }

	T Value { get; set; }
}
