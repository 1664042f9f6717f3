/// <summary>
/// Key for the house menu's single release-all entry.
/// </summary>
public enum HouseMenuGUIModels
{
    ReleaseAll,
}
