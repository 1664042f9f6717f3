/*
 * Binding exposing a material with a change event.
 */
using System;
using UnityEngine;
public interface IMaterialBinding
{
    event EventHandler<ValueChangedEventArgs<Material>> MaterialChanged;
    Material Material { get; }
}
