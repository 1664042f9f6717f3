/// <summary>
/// Keys for the construction menu's background and progress GUI models.
/// </summary>
public enum ConstructionMenuGUIModels
{
    ConstructionBackground,
    ConstructionProgress,
}
