  /// <summary>
  /// Holds no data, so the message's type alone is the signal; the empty constructor only creates a
  /// marker instance.
  /// </summary>
  public class CancelActionMessage  {
    #region Fields


    #endregion Fields


    #region Constructors
    public CancelActionMessage()
        {
        }

    #endregion Constructors


    #region Properties


    #endregion Properties


    #region Methods


    #endregion Methods

}
