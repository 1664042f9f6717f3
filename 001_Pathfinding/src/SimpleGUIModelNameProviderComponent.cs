/*
 * Returns the Inspector string unchanged; an empty string makes GetGUIModelName throw.
 */
using UnityEngine;

public class SimpleGUIModelNameProviderComponent : GUIModelNameProviderComponent
{
    public string guiModelName;

    protected override string OnGetGuiModelName()
    {
        return guiModelName;
    }
}
