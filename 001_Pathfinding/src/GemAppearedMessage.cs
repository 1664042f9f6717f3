using System;

/// <summary>
/// Сообщение о том что на карте появился новый изумруд
/// </summary>
public class GemAppearedMessage
{
    #region Properties

    #region Gem
    public IGem Gem { get; protected set; }
    #endregion Gem

    #endregion Properties

    #region Constructors

    #region GemAppearedMessage
    /// <summary>
    /// Null is rejected with ArgumentNullException naming "gem", so Gem is never null after
    /// construction.
    /// </summary>
    public GemAppearedMessage(IGem gem)
    {
        if(gem == null)
        {
            throw new ArgumentNullException("gem");
        }
        Gem = gem;
    }
    #endregion GemAppearedMessage

    #endregion Constructors
}
