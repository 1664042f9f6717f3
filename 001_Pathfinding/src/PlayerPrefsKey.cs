/// <summary>
/// Keys for persisted player preferences, including level status and options data.
/// </summary>
public enum PlayerPrefsKey
{
    _free1,
    _free2,

    LevelsStatus,
    OptionsData
}
