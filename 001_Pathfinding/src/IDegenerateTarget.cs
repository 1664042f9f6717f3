/// <summary>
/// Target that degenerates by a given float strength.
/// </summary>
public interface IDegenerateTarget
{
    void Degenerate(float strength);
}
