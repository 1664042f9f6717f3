/// <summary>
/// Builds weak objects: one overload makes the target its own lifetime, the other takes a separate
/// lifetime.
/// </summary>
public static class WeakObject
{
    public static IWeakObject<T> Create<T>(T destroyableTarget) where T : class, IDestroyable
    {
        return Create(destroyableTarget, destroyableTarget);
    }

    public static IWeakObject<T> Create<T>(T target, IDestroyable lifetime) where T : class
    {
        return new DestroyableWeakObject<T>(target, lifetime);
    }
}
