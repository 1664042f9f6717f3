/*
 * Opens or collapses three collapsible menus by setting the on/off binding of each menu's GUI
 * model. Note that psiMenu drives the CollapseSpellsButton model.
 */
using UnityEngine;

public class SetCollapsingMenuStateCutsceneActionComponent : ICutsceneActionComponent 
{
	public bool structuresMenu;
	public bool psiMenu;
	public bool seedsMenu;
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		SetMenuState(GameGUIModels.CollapseStructuresButton, structuresMenu);
		SetMenuState(GameGUIModels.CollapseSeedsButton, seedsMenu);
		SetMenuState(GameGUIModels.CollapseSpellsButton, psiMenu);
	}
	
	private void SetMenuState(GameGUIModels modelName, bool state)
	{
		// Each call looks up the model and its OnOffBinding again and writes the state even if it
		// already matches.
		GUIModel model = GameRoot.Instance.GUIModelsManager.GetModel(modelName);
		
		OnOffBinding typeIconModel = model.GetBinding<OnOffBinding>();
		typeIconModel.IsOn = state;
		
	}
	#endregion
}
