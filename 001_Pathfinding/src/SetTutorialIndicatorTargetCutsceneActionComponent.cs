/// <summary>
/// Points the tutorial indicator at the object named targetName by broadcasting a message when the
/// action runs. At cleanup it broadcasts null, so the indicator is cleared.
/// </summary>
public class SetTutorialIndicatorTargetCutsceneActionComponent : ICutsceneActionComponent 
{
	public string	targetName;
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		//perform action
		Messenger.Broadcast<SetValueMessage<string>>(MessangerMessage.SetTutorialIndicatorTarget, new SetValueMessage<string>(targetName));
	}
	
	protected override void OnCleanUp ()
	{
		base.OnCleanUp ();
		
		Messenger.Broadcast<SetValueMessage<string>>(MessangerMessage.SetTutorialIndicatorTarget, new SetValueMessage<string>(null));
	}
	
	#endregion
}
