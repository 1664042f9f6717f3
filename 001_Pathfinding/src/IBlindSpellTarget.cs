/// <summary>
/// Target that can be blinded using the given blind spell data.
/// </summary>
public interface IBlindSpellTarget
{
    void Blind(BlindSpellData blindSpellData);
}
