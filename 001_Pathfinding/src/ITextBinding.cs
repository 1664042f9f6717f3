/*
 * Bindable text with a change event.
 */
using System;

public interface ITextBinding
{
    event EventHandler<ValueChangedEventArgs<string>> TextChanged;
    string Text { get; }    
}
