/*
 * Overrides whether the character's stamina drains while it moves, and keeps the previous setting
 * so that cleanup can put it back.
 */
using UnityEngine;

public class SetStaminaConsumptionCutsceneActionComponent : ICharacterCutsceneActionComponent 
{
	//stamina
	public bool exhaustStaminaWhenMoving;
	
	public bool		resetOnCleanup = true;
	
	//private
	private bool ExhaustStaminaWhenMovingPreservedValue {get;set;}
	
	#region implemented abstract members of AbstractComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		ExhaustStaminaWhenMovingPreservedValue = this.Character.CharacterModel.exhaustStaminaWhenMoving;
		this.Character.CharacterModel.exhaustStaminaWhenMoving = exhaustStaminaWhenMoving;
	}
	
	protected override void OnCleanUp ()
	{
		base.OnCleanUp ();
		
		// The previous setting is not restored when resetOnCleanup is off or the character has
		// been destroyed by the time of cleanup.
		if (this.resetOnCleanup && !this.Character.IsDestroyed)
		{
			this.Character.CharacterModel.exhaustStaminaWhenMoving = ExhaustStaminaWhenMovingPreservedValue;
		}
	}
	
	#endregion
	
}
