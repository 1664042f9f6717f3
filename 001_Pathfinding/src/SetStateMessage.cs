 /// <summary>
 /// Generic carrier of a requested state of any type T, stored once by the constructor.
 /// </summary>
 public class SetStateMessage<T>  {

     #region Properties

     #region State
     public T State { get; protected set; }
     #endregion State

     #endregion Properties

     #region Constructors

     #region SetStateMessage
     public SetStateMessage(T state)
     {
         State = state;
     }
     #endregion SetStateMessage

     #endregion Constructors

}
