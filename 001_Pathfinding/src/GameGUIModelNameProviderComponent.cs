/*
 * Turns the game enum value picked in the Inspector into the GUI model name through ToString.
 */
using UnityEngine;

public class GameGUIModelNameProviderComponent : GUIModelNameProviderComponent
{
    public GameGUIModels guiModelName;

    protected override string OnGetGuiModelName()
    {
        return guiModelName.ToString();
    }
}
