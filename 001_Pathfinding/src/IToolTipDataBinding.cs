/*
 * Bindable tooltip data with a change event.
 */
using System;

public interface IToolTipDataBinding
{
    event EventHandler<ValueChangedEventArgs<ToolTipData>> ToolTipDataChanged;
    ToolTipData ToolTipData { get; }
}
