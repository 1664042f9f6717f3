/// <summary>
/// States the HUD can be in: normal, hidden, cinematic, in-game menu or paused.
/// </summary>
public enum HUDState
{
    Normal,
    Hidden,
    Cinematic,
    InGameMenu,
    Paused,
}
