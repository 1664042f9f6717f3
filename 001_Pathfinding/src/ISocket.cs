/*
 * Typed slot that holds one object and has an event for when it changes.
 */
using System;
using UnityEngine;

public interface ISocket<T>
{
    event EventHandler<SocketObjectChangedEventArgs<T>> ObjectChanged;
    T Object { get; set; }
}
