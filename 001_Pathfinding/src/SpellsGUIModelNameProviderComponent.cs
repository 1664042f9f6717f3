using UnityEngine;

/// <summary>
/// undefined is a valid name here, since its text is not empty.
/// </summary>
public class SpellsGUIModelNameProviderComponent : GUIModelNameProviderComponent
{
    public SpellsGUIModels guiModelName = SpellsGUIModels.undefined;

    protected override string OnGetGuiModelName()
    {
        return guiModelName.ToString();
    }
}
