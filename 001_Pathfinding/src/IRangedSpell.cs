/// <summary>
/// Positioned spell limited to a maximum casting range.
/// </summary>
public interface IRangedSpell : IPositionedSpell, ISpell
{
    float Range { get; }
}
