/*
 * Shows localized subtitle text in the center, left or right subtitle model. An empty key clears
 * the text, and an unknown key shows a placeholder and logs an error.
 */
using UnityEngine;

public class SetSubtitlesTextCutsceneActionComponent : ICutsceneActionComponent 
{
	public string				textKey;
	public TargetSubtitles		targetSubtitles = TargetSubtitles.Center;
	
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		var text = string.Empty;
		
		if (string.IsNullOrEmpty(textKey)) 
		{
			text = string.Empty;
		} 
		else if (!GameRoot.Instance.TextManager.TryGetText(textKey, out text)) 
		{
			text = "------misssing text---------";
			Debug.LogError("missing key: "+ textKey);
		}
		
		var model = GameRoot.Instance.GUIModelsManager.GetModel((GameGUIModels)this.targetSubtitles);
		var textModel = model.GetBinding<ITextBinding>() as TextBinding;
		textModel.Text = text;
		
	}
	
	#endregion
	
	/// <summary>
	/// These numbers are cast straight to GameGUIModels and must equal its matching entries.
	/// </summary>
	public enum TargetSubtitles
	{
		Center = 11,
		Left = 19,
		Right = 20,
		
	}
}
