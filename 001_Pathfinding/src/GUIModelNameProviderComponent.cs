/*
 * Base for components that name a GUI model. Subclasses override OnGetGuiModelName.
 * GetGUIModelName throws GameException when the result is null or empty, so this base class on its
 * own, which returns string.Empty, always throws.
 */
using UnityEngine;

public class GUIModelNameProviderComponent : MonoBehaviour 
{
    public string GetGUIModelName()
    {
        string name = OnGetGuiModelName();
        if (string.IsNullOrEmpty(name))
            throw new GameException("guiModelName cannot be null or empty!");
        return name;
    }

    protected virtual string OnGetGuiModelName()
    {
        return string.Empty;
    }
}
