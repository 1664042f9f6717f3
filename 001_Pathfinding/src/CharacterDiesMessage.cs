/// <summary>
/// Carries the ICharacter that died. The constructor stores the argument as given, and only
/// subclasses can replace it.
/// </summary>
public class CharacterDiesMessage
{
    #region Properties

    #region Participant
    public ICharacter Character { get; protected set; }
    #endregion Participant

    #endregion Properties


    #region Constructors

    #region ActionParticipantDiesMessage
    public CharacterDiesMessage(ICharacter character)
    {
        Character = character;
    }
    #endregion ActionParticipantDiesMessage
    #endregion Constructors
}
