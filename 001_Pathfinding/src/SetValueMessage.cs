 /// <summary>
 /// Generic carrier of a value of any type T to be set, stored once by the constructor.
 /// </summary>
 public class SetValueMessage<T> {

     #region Properties

     #region Value
     public T Value { get; protected set; }
     #endregion Value

     #endregion Properties

     #region Constructors

     #region SetValueMessage
     public SetValueMessage(T value)
     {
         Value = value;
     }
     #endregion SetValueMessage

     #endregion Constructors

}
