 /// <summary>
 /// Generic carrier of a new value of type T and the base of CharacterValueChangedMessage&lt;T&gt;.
 /// </summary>
 public class ValueChangedMessage<T>  {
	#region Properties

	#region NewValue
    public T Value {  get; protected set;}
	#endregion NewValue

	#endregion Properties

	#region Constructors

	#region ChangedValueMessage
    public ValueChangedMessage(T newValue)
	{
		Value = newValue;
	}
	#endregion ChangedValueMessage

	#endregion Constructors
}
