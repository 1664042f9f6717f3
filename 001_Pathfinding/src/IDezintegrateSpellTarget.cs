/// <summary>
/// Target of Dezintegrate, which takes an integer damage.
/// </summary>
public interface IDezintegrateSpellTarget
{
    void Dezintegrate(int damage);
}
