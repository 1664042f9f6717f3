/// <summary>
/// Mutable holder that describes a character to create. The parameterless constructor leaves
/// CharacterType at its default.
/// </summary>
public class CharacterCreationData  {
    #region Fields


    #endregion Fields


    #region Constructors
    public CharacterCreationData()
        {
        }

    #endregion Constructors


    #region Properties

    #region CharacterType
/// <summary>
/// The setter is public, unlike the message types, so callers fill this in after construction.
/// </summary>
public CharacterType CharacterType {  get; set;}
	#endregion CharacterType

    #endregion Properties


    #region Methods


    #endregion Methods
    
}
