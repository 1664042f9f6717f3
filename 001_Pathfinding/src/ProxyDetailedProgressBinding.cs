using System;


/// <summary>
/// Class implementing IDetailedProgressBinding that passes all method invocations to the binding that is contained by it as a property.
/// Can also exist on its own, not containing any binding, with no error.
/// Can switch its binding on the fly.
/// </summary>
public class ProxyDetailedProgressBinding : ProxyBinding<IDetailedProgressBinding>, IDetailedProgressBinding
{
    /// <summary>
    /// Creates ProxyDetailedProgressBinding with no binding.
    /// </summary>
    public ProxyDetailedProgressBinding()
    {
    }

    /// <summary>
    /// Creates ProxyDetailedProgressBinding with the specified binding.
    /// </summary>
    public ProxyDetailedProgressBinding(IDetailedProgressBinding detailedProgressBinding) : base(detailedProgressBinding)
    {
    }
    
    /// <summary>
    /// Invoked when the current value has changed.
    /// </summary>
    public event EventHandler<ValueChangedEventArgs<float>> CurrentValueChanged;
    
    /// <summary>
    /// Invoked when the maximum value has changed.
    /// </summary>
    public event EventHandler<ValueChangedEventArgs<float>> MaxValueChanged;
    
    /// <summary>
    /// Invoked when the progress has changed.
    /// </summary>
    public event EventHandler<ValueChangedEventArgs<float>> ProgressChanged;

    /// <summary>
    /// The current value.
    /// </summary>
    public float CurrentValue
    {
        get
        {
            // Without a binding, all three values read as 1, meaning complete.
            if (this.BindingObject == null)
            {
                return 1;
            }
            return this.BindingObject.CurrentValue;
        }
    }

    /// <summary>
    /// The maximum value.
    /// </summary>
    public float MaxValue
    {
        get
        {
            if (this.BindingObject == null)
            {
                return 1;
            }
            return this.BindingObject.MaxValue;
        }
    }

    /// <summary>
    /// The progress value.
    /// </summary>
    public float Progress
    {
        get
        {
            if (this.BindingObject == null)
            {
                return 1;
            }
            return this.BindingObject.Progress;
        }
    }

    /// <summary>
    /// Invoked when DetailedProgressBinding's current value changed.
    /// </summary>
    private void DetailedProgressBinding_CurrentValueChanged(object sender, ValueChangedEventArgs<float> args)
    {
        if (CurrentValueChanged != null)
        {
            CurrentValueChanged(sender, args);
        }
    }

    /// <summary>
    /// Invoked when DetailedProgressBinding's max value changed.
    /// </summary>
    private void DetailedProgressBinding_MaxValueChanged(object sender, ValueChangedEventArgs<float> args)
    {
        if (MaxValueChanged != null)
        {
            MaxValueChanged(sender, args);
        }
    }

    /// <summary>
    /// Invoked when DetailedProgressBinding's progress changed.
    /// </summary>
    private void DetailedProgressBinding_ProgressChanged(object sender, ValueChangedEventArgs<float> args)
    {
        if (ProgressChanged != null)
        {
            ProgressChanged(sender, args);
        }
    }

    /// <summary>
    /// Called right before the new binding value is set into this proxy; the old binding is not erased permanently yet.
    /// </summary>
    protected override void OnSetBinding(IDetailedProgressBinding newBinding)
    {
        IDetailedProgressBinding oldBinding = this.BindingObject;
        if (oldBinding != null)
        {
            oldBinding.CurrentValueChanged -= DetailedProgressBinding_CurrentValueChanged;
            oldBinding.MaxValueChanged -= DetailedProgressBinding_MaxValueChanged;
            oldBinding.ProgressChanged -= DetailedProgressBinding_ProgressChanged;
        }

        if (newBinding != null)
        {
            newBinding.CurrentValueChanged += DetailedProgressBinding_CurrentValueChanged;
            newBinding.MaxValueChanged += DetailedProgressBinding_MaxValueChanged;
            newBinding.ProgressChanged += DetailedProgressBinding_ProgressChanged;
        }
        
        // Base runs before propagation so that the reads below come from the new binding, or the
        // defaults of 1 when it is null.
        base.OnSetBinding(newBinding);
       
       //Propagate initial values
        this.DetailedProgressBinding_MaxValueChanged(this, new ValueChangedEventArgs<float>(this.MaxValue));  
        this.DetailedProgressBinding_CurrentValueChanged(this, new ValueChangedEventArgs<float>(this.CurrentValue));  
        this.DetailedProgressBinding_ProgressChanged(this, new ValueChangedEventArgs<float>(this.Progress));  
    }
}
