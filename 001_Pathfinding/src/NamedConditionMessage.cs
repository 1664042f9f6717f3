 /*
  * Carries a single string name that identifies a condition, set once in the constructor and
  * protected afterwards.
  */
 using UnityEngine;

 public class NamedConditionMessage 
 {
     #region Fields


    #endregion Fields


    #region Constructors
    public NamedConditionMessage(string name)
        {
            Name = name;
        }

    #endregion Constructors


    #region Properties

    #region Message
        public string Name {  get; protected set;}
	#endregion Message

    #endregion Properties


    #region Methods


    #endregion Methods
    
}
