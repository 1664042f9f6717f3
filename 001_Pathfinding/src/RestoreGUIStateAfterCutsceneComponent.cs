/*
 * In Awake, puts the cutscene GUI back into a neutral state: the cover is switched off, both face
 * materials are cleared, and the centre, left and right subtitles have their text set to null.
 * Each step fetches a GUI model from the models manager and writes through its binding.
 */
using UnityEngine;


public class RestoreGUIStateAfterCutsceneComponent : MonoBehaviour {


    private bool allwaysSetCutsceneCover;
    
	// Use this for initialization
	void Awake () {
        RestoreCutsceneCover();
        RestoreFacesState();
        RestoreAllSubtitles();
	}
    
    
    private void RestoreCutsceneCover()
    {
        GUIModel cutsceneCover = GameRoot.Instance.GUIModelsManager.GetModel(GameGUIModels.CutsceneCover);
        OnOffBinding cutsceneCoverVisible = cutsceneCover.GetBinding<OnOffBinding>();
        if(cutsceneCoverVisible == null)
        {
            throw new MissingBindingException(typeof(OnOffBinding));
        }
        
        // The cover always ends up off. The flag only decides whether the assignment happens
        // unconditionally or only when the current value differs.
        bool cutsceneCoverShouldBeOn = false;
        if(allwaysSetCutsceneCover)
        {
            cutsceneCoverVisible.IsOn = cutsceneCoverShouldBeOn;
        }
        else
        {
            if(cutsceneCoverVisible.IsOn != cutsceneCoverShouldBeOn)
            {
                cutsceneCoverVisible.IsOn = cutsceneCoverShouldBeOn;
            }
        }
    }
    
    private void RestoreFacesState()
    {
        IGUIModel cutsceneFaceLeft = GameRoot.Instance.GUIModelsManager.GetModel(GameGUIModels.CutsceneFaceLeft);
        // The left and right faces are handled the same way: each model's material binding is cast
        // to the concrete MaterialBinding so that its Material can be cleared.
        MaterialBinding materialLeftFace = cutsceneFaceLeft.GetBinding<IMaterialBinding>() as MaterialBinding;
        materialLeftFace.Material = null;
        
        IGUIModel cutsceneFaceRight = GameRoot.Instance.GUIModelsManager.GetModel(GameGUIModels.CutsceneFaceRight);
        MaterialBinding materialRightFace = cutsceneFaceRight.GetBinding<IMaterialBinding>() as MaterialBinding;
        materialRightFace.Material = null;
    }
    
    private void RestoreAllSubtitles()
    {
        RestoreSpecifiedSubtitle(GameGUIModels.CutsceneSubtitles);
        RestoreSpecifiedSubtitle(GameGUIModels.CutsceneSubtitlesLeft);
        RestoreSpecifiedSubtitle(GameGUIModels.CutsceneSubtitlesRight);
    }
    
    private void RestoreSpecifiedSubtitle(GameGUIModels guiModelName)
    {
        IGUIModel model = GameRoot.Instance.GUIModelsManager.GetModel(guiModelName);
        TextBinding text = model.GetBinding<ITextBinding>() as TextBinding;
        text.Text = null;
    }
}
