using System;

/// <summary>
/// Base class for lazy value. Lazy value is "dirty" until Value is requested. Then is cached value returned. It uses dirty tronsormation to prevent forever operations.
/// </summary>
/// <typeparam name="T">Any type.</typeparam>
public class LazyValue<T>
{
    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="getValueFunc">Action that is ussep for getting new current value.</param>
    public LazyValue(Func<T> getValueFunc)
    {
        // Starts dirty, so the first read calls the delegate.
        IsDirty = true;

        if (getValueFunc == null)
            throw new ArgumentNullException("getValueFunc");

        GetValueDelegate = getValueFunc;
    }

    /// <summary>
    /// Is value dirty?
    /// </summary>
    public bool IsDirty { get; set; }

    /// <summary>
    /// Current value.
    /// </summary>
    public T Value
    {
        get
        {
            // Setting IsDirty to true makes the next read call the delegate again; reads in
            // between return the cached value.
            if (IsDirty)
            {
                // If the delegate throws, IsDirty stays true and the next read tries again.
                CachedValue = GetValueDelegate();
                IsDirty = false;
            }
            return CachedValue;
        }
    }

    /// <summary>
    /// Cached value last obtained from delegate.
    /// </summary>
    private T CachedValue { get; set; }

    /// <summary>
    /// Delegate that is called when Value is requested and value isn't cached.
    /// </summary>
    private Func<T> GetValueDelegate { get; set; }
}
