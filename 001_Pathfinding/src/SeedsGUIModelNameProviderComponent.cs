using UnityEngine;

/// <summary>
/// undefined is a valid name here, since its text is not empty.
/// </summary>
public class SeedsGUIModelNameProviderComponent : GUIModelNameProviderComponent 
{
    public SeedsGUIModels guiModelName = SeedsGUIModels.undefined;

    protected override string OnGetGuiModelName()
    {
        return guiModelName.ToString();
    }
}
