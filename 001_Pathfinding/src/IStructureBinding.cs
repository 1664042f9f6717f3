/*
 * Bindable reference to a structure with a change event.
 */
using UnityEngine;
using System;

public interface IStructureBinding
{
    event EventHandler<ValueChangedEventArgs<IStructure>> ProgressChanged;
    IStructure Structure { get; }
}
