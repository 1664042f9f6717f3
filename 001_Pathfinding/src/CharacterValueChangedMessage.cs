 /// <summary>
 /// Extends ValueChangedMessage&lt;T&gt; by naming the ICharacter the new value belongs to. The
 /// base constructor stores the value and this constructor stores the character.
 /// </summary>
 public class CharacterValueChangedMessage<T> : ValueChangedMessage<T> 
 {
     #region Fields

     #region ActionParticipant
     public ICharacter Character { get; protected set; }
     #endregion ActionParticipant


     #endregion Fields

     #region Constructors

     #region ActionParticipantValueChangedMessage
     public CharacterValueChangedMessage(ICharacter character, T newValue) : base(newValue)
	{
		// No null check, so a message without a character can be built.
		Character = character;
	}
	#endregion ActionParticipantValueChangedMessage

     #endregion Constructors

}
