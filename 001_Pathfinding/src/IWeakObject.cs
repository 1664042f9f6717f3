/// <summary>
/// Destroyable reference wrapper that exposes its target untyped or typed, and can convert to
/// another reference type.
/// </summary>
public interface IWeakObject : IDestroyed
{
    object GetTarget();
}

public interface IWeakObject<T> : IDestroyed, IWeakObject
{
    T Target { get; }

    IWeakObject<U> TryConvert<U>() 
        where U : class;
}
