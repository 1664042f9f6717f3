/*
 * Assigns material to the material binding of the left or right face GUI model.
 */
using UnityEngine;

public class SetFaceMaterialCutsceneActionComponent : ICutsceneActionComponent 
{
	public Material		material;
	
	public TargetFace	targetFace = TargetFace.Left;
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		IGUIModel model = GameRoot.Instance.GUIModelsManager.GetModel((GameGUIModels)this.targetFace);
		var materialBinding = model.GetBinding<IMaterialBinding>() as MaterialBinding;
		
		materialBinding.Material = this.material;
	}
	
	#endregion
	
	/// <summary>
	/// The member numbers are cast straight to GameGUIModels, so they must equal the matching
	/// entries of that enum.
	/// </summary>
	public enum TargetFace
	{
		Left = 12,
		Right = 13,
		
	}
	
}
