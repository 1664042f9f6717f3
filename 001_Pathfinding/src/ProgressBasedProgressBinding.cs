using System;


/// <summary>
/// An implementation of IProgressBinding interface that uses the IProgress binding to acquire the progress value.
/// </summary>
public class ProgressBasedProgressBinding : IProgressBinding
{
    /// <summary>
    /// Creates a new ProgressBasedProgressBinding with the specific IProgress as the progress object.
    /// </summary>
    public ProgressBasedProgressBinding(IProgress progress)
    {
        // The subscription is made once and never removed, so this binding stays reachable while
        // progress is alive.
        if(progress == null) throw new ArgumentNullException("progress");
        
        this.ProgressObject = progress;
        this.ProgressObject.ProgressValueChanged += ProgressObject_ProgressValueChanged;
    }

    /// <summary>
    /// Invoked when the progress value has changed.
    /// </summary>
    public event EventHandler<ValueChangedEventArgs<float>> ProgressChanged;
    
    /// <summary>
    /// Gets the progress value.
    /// </summary>
    public float Progress 
    {
        get 
        {
            // The value is read live each time, with no caching, so it always matches the wrapped
            // object.
            return this.ProgressObject.ProgressValue;
        }
    }
    
    /// <summary>
    /// A helper property that stores the wrapped IProgress object.
    /// </summary>
    private IProgress ProgressObject
    {
        get;
        set;
    }
    
    /// <summary>
    /// A helper method that forwards the ProgressValueChanged event of the wrapped ProgressObject property.
    /// </summary>
    private void ProgressObject_ProgressValueChanged(object sender, ValueChangedEventArgs<float> args)
    {
        //Propagate
        if (this.ProgressChanged != null)
        {
            // The sender is rewritten to this binding, and the args are forwarded unchanged.
            this.ProgressChanged(this, args);
        }
    }
}
