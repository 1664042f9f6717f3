using UnityEngine;

/// <summary>
/// undefined is a valid name here, since its text is not empty.
/// </summary>
public class StructuresGUIModelNameProviderComponent : GUIModelNameProviderComponent 
{
    public StructuresGUIModels guiModelName = StructuresGUIModels.undefined;

    protected override string OnGetGuiModelName()
    {
        return guiModelName.ToString();
    }
}
