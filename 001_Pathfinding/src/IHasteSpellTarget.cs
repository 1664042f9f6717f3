/// <summary>
/// Target that a haste spell acts on through its spell data.
/// </summary>
public interface IHasteSpellTarget
{
    void Haste(HasteSpellData hasteSpellData);
}
