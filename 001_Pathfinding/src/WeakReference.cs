using System;

/// <summary>
/// Special weak reference where you don't need to cast target.
/// </summary>
/// <typeparam name="T">Reference's type.</typeparam>
public class WeakReference<T> : WeakReference where T : class
{
    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="target"></param>
    public WeakReference(T target)
        : base(target)
    { }

    /// <summary>
    /// Target weak referenced.
    /// </summary>
    public T Target
    {
        // A collected target gives null.
        get
        {
            return (T)base.Target;
        }
    }
}
