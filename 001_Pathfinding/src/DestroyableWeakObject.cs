/*
 * Ties a target reference to a separate lifetime object. When the lifetime raises Destroyed, this
 * object drops both, marks itself destroyed and raises its own Destroyed once. The constructor
 * rejects null arguments and a lifetime that is already destroyed.
 */
using System;

/// <summary>
/// Weak object that is destroyed when lifetime object is destroyed.
/// </summary>
/// <typeparam name="T">Any "class" type, that implements "IDestroyable"</typeparam>
public class DestroyableWeakObject<T> : IWeakObject<T> where T : class
{
    /// <summary>
    /// Each instance gets a fresh identifier.
    /// </summary>
    public Guid guid = Guid.NewGuid();

    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="target">target that is weak reference to.</param>
    /// <param name="lifetime">object that own the reference and determines when the reference is destroyed.</param>
    public DestroyableWeakObject(T target, IDestroyed lifetime)
    {
        if (target == null)
            throw new ArgumentNullException("target");
        if (lifetime == null)
            throw new ArgumentNullException("lifetime");
        if (lifetime.IsDestroyed == true)
            throw new GameException("lifttime object cannot be already destroyed when creating new WeakObject.");

        this.Target = target;
        this.Lifetime = lifetime;
        lifetime.Destroyed += new EventHandler<EventArgs>(TargetDestroyed);
    }

    #region IWeakObject
    public event EventHandler<EventArgs> Destroyed;
    public bool IsDestroyed { get; protected set; }
    public object GetTarget()
    {
        return this.Target;
    }
    public T Target { get; protected set; }
    public IDestroyed Lifetime { get; protected set; }
    /// <summary>
    /// Returns null when the target is not a U, including after destruction when Target is null.
    /// Otherwise it returns a new object on the same lifetime with its own subscription.
    /// </summary>
    public IWeakObject<U> TryConvert<U>() where U : class
    {
        U castedTarget = this.Target as U;
        if (castedTarget == null)
            return null;
        DestroyableWeakObject<U> result = new DestroyableWeakObject<U>(castedTarget, this.Lifetime);
        return result;
    }
    /// <summary>
    /// Uses the target as its own lifetime, so it must be both a T and an IDestroyed.
    /// </summary>
    public static DestroyableWeakObject<T> Create(IDestroyed target)
    {
        if ((target as T) == null)
            throw new ArgumentException("Target must be of type " + typeof(T).ToString());
        return new DestroyableWeakObject<T>(target as T, target);
    }
    #endregion

    /// <summary>
    /// The handler detaches itself and clears Destroyed afterwards, so subscribers are notified
    /// only once.
    /// </summary>
    private void TargetDestroyed(object source, EventArgs args)
    {
        if (this.Lifetime != null)
            this.Lifetime.Destroyed -= new EventHandler<EventArgs>(TargetDestroyed);
        this.Lifetime = null;
        this.Target = null;
        this.IsDestroyed = true;
        if (this.Destroyed != null)
            this.Destroyed(this, EventArgs.Empty);
        this.Destroyed = null;
    }
}
