using System;


/// <summary>
/// Thrown when the developer tries to acquire the binding which has not been added to this BindingHelper.
/// If it is an optional binding and availability should be check before acquiring, consider HasBinding/TryGetBinding methods.
/// </summary>
public class MissingBindingException : Exception
{
    /// <summary>
    /// The message uses only the short type name, not the namespace.
    /// </summary>
    public MissingBindingException(Type bindingType) : base("Missing binding of type: " + bindingType.Name)
    {
    }
}
