/// <summary>
/// Asks for the cover state of a button, identified by its string name, to be set to the given
/// bool. Both values are fixed after construction.
/// </summary>
public class SetButtonCoverStateMessage 
{
    #region Properties

    #region ButtonName
    public string ButtonName { get; protected set; }
    #endregion ButtonName

    #region CoverState
    public bool CoverState { get; protected set; }
    #endregion CoverState

    #endregion Properties

    #region Constructors

    #region SetButtonCoverStateMessage
    public SetButtonCoverStateMessage(string buttonName, bool coverState)
    {
        ButtonName = buttonName;
        CoverState = coverState;
    }
    #endregion SetButtonCoverStateMessage

    #endregion Constructors
}
