/// <summary>
/// Carries the ISpell that was cast. It is stored as given, with no null check.
/// </summary>
public class SpellCastedMessage
{
    #region Properties

    #region Spell
    public ISpell Spell { get; protected set; }
    #endregion Spell

    #endregion Properties


    #region Constructors

    #region DamageCausedMessage
    public SpellCastedMessage(ISpell spell)
    {
        Spell = spell;
    }
    #endregion DamageCausedMessage

    #endregion Constructors

}
