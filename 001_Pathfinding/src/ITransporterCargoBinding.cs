/*
 * Bindable transporter cargo with a change event.
 */
using UnityEngine;
using System;

public interface ITransporterCargoBinding
{
    event EventHandler<ValueChangedEventArgs<ITransporterCargo>> TransporterCargoChanged;
    ITransporterCargo TransporterCargo { get; }
}
