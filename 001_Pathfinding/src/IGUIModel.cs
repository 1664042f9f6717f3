/// <summary>
/// GUI model handing out a binding for a type, either by Type or generically.
/// </summary>
public interface IGUIModel
{
    object GetBinding(System.Type type);
    T GetBinding<T>();
}
