/// <summary>
/// Target that a growth spell acts on through its spell data.
/// </summary>
public interface IGrowthSpellTarget
{
    void Growth(GrowthSpellData growthSpellData);
}
