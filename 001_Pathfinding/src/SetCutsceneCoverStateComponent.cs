/*
 * In Awake, switches the cutscene cover binding to isOn, and fails if the model has no on/off
 * binding.
 */
using UnityEngine;


public class SetCutsceneCoverStateComponent : MonoBehaviour
{
    public bool isOn = false;
    public bool allwaysPerform = true;
    
    void Awake()
    {
        GUIModel cutsceneCover = GameRoot.Instance.GUIModelsManager.GetModel(GameGUIModels.CutsceneCover);
        OnOffBinding cutsceneCoverVisible = cutsceneCover.GetBinding<OnOffBinding>();
        if(cutsceneCoverVisible == null)
        {
            throw new MissingBindingException(typeof(OnOffBinding));
        }
        
        if(allwaysPerform)
        {
            // Writing the opposite value first makes the final assignment a real change, even when
            // the cover already had the target state.
            cutsceneCoverVisible.IsOn = !isOn;
            cutsceneCoverVisible.IsOn = isOn;
        }
        else
        {
            if(cutsceneCoverVisible.IsOn != isOn)
            {
                cutsceneCoverVisible.IsOn = isOn;
            }
        }
    }
}
