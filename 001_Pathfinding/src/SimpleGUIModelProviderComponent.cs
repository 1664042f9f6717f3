/*
 * Exposes a GUI model assigned from code; GetGUIModel returns null until one is set.
 */
using UnityEngine;

public class SimpleGUIModelProviderComponent : IGUIModelProviderComponent 
{
    public GUIModel GUIModel { get; set; }

    public override GUIModel GetGUIModel()
    {
        return GUIModel;
    }
}
