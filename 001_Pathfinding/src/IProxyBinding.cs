/*
 * Binding slot that checks, accepts and returns an object of a declared type, with an event when
 * its bound state changes.
 */
using UnityEngine;
using System;

public interface IProxyBinding
{
    event System.EventHandler IsBindedChanged;

    Type GetBindingObjectType();
    bool CanBind(object obj);
    void SetBinding(object obj);

    object GetBinding();
    bool IsBinded { get; }
}
