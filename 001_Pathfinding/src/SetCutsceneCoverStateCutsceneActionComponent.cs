/*
 * Sets the cutscene cover's on/off binding to isOn. It throws if the model has no such binding.
 */
using UnityEngine;

public class SetCutsceneCoverStateCutsceneActionComponent : ICutsceneActionComponent 
{
	public bool isOn;
	public bool allwaysPerform = true;
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		GUIModel model = GameRoot.Instance.GUIModelsManager.GetModel(GameGUIModels.CutsceneCover);
		
		var onOffBinding = model.GetBinding<OnOffBinding>();
		
		if (onOffBinding == null)
		{
			throw new MissingBindingException(typeof(OnOffBinding));
		}
		
		if (allwaysPerform)
		{
			// Writing the opposite value first makes the binding change twice, so it goes through
			// a transition even when it already held isOn.
			onOffBinding.IsOn = !this.isOn;
			onOffBinding.IsOn = this.isOn;
		}
		else
		{
			if (onOffBinding.IsOn  != this.isOn)
			{
				onOffBinding.IsOn = this.isOn;
			}
		}
		
	}
	
	#endregion
	
	
}
