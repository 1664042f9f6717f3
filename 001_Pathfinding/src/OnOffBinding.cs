using System;


/// <summary>
/// An implementation of IOnOffBinding interface.
/// Can be bound to an object which can be either on or off.
/// </summary>
public class OnOffBinding : IOnOffBinding
{
    /// <summary>
    /// Invoked when IsOn value has changed.
    /// </summary>
    public event EventHandler<ValueChangedEventArgs<bool>> IsOnChanged;

    /// <summary>
    /// Creates OnOffBinding.
    /// By default, the value of IsOn is false.
    /// </summary>
    public OnOffBinding()
    {
        // The default value object is created with this binding passed as its first argument, and
        // it starts false.
        Init(new ValueObject<bool>(this, false));
    }
    
    /// <summary>
    /// Creates OnOffBinding wrapping the specific IValueObject as the active value object.
    /// </summary>
    public OnOffBinding(IValueObject<bool> isOn)
    {
        Init(isOn);
    }
    
    /// <summary>
    /// Performs initialization.
    /// </summary>
    private void Init(IValueObject<bool> isOn)
    {
        if (isOn == null) throw new ArgumentNullException("isOn");
        
        this.isOn = isOn;
        // The subscription is never removed, so the value object keeps this binding reachable.
        isOn.ValueChanged += IsOn_ValueChanged;
    }

    /// <summary>
    /// Represents whether the object is on.
    /// Changing it will also change the wrapped value object.
    /// </summary>
    public bool IsOn
    {
        get
        {
            return isOn.Value;
        }
        set
        {
            // Writes of the current value are skipped. Otherwise, change notification comes only
            // from the value object's ValueChanged.
            if (value == isOn.Value)
            {
                return;
            }

            isOn.Value = value;
        }
    }

    /// <summary>
    /// Invoked when IsOn value has changed.
    /// </summary>
    private void IsOn_ValueChanged(object sender, ValueChangedEventArgs<bool> e)
    {
        if (IsOnChanged != null)
        {
            // The sender is replaced with this binding, while the value object's args are passed
            // through.
            IsOnChanged(this, e);
        }
    }
    
    private IValueObject<bool> isOn;
}
