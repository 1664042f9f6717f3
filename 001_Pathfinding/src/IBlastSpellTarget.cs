/// <summary>
/// Target hit by a blast spell, returning a bool from Blast.
/// </summary>
public interface IBlastSpellTarget
{
    bool Blast(BlastSpellData blastData);
}
