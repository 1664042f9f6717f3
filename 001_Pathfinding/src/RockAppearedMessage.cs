using System;

/// <summary>
/// Сообщение о том что на карте появился новый камень
/// </summary>
public class RockAppearedMessage
{
    #region Properties

    #region Rock
    public IRock Rock { get; protected set; }
    #endregion Rock

    #endregion Properties

    #region Constructors

    #region RockAppearedMessage
    /// <summary>
    /// Null is rejected with ArgumentNullException naming "rock", so Rock is never null after
    /// construction.
    /// </summary>
    public RockAppearedMessage(IRock rock)
    {
        if(rock == null)
        {
            throw new ArgumentNullException("rock");
        }
        Rock = rock;
    }
    #endregion RockAppearedMessage

    #endregion Constructors
}
