/// <summary>
/// Mutable pair of values; the project's Tuple under the name some code uses.
/// </summary>
public class Pair<T1, T2> : Tuple<T1, T2>
{
    public Pair(T1 item1, T2 item2)
        : base(item1, item2)
    {
    }
}
