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
    public IMutualExclusion Target
    {
        // The cast is to IMutualExclusion, not T; a target of another type throws here, and a
        // collected one gives null.
        get
        {
            return (IMutualExclusion)base.Target;
        }
    }
}
