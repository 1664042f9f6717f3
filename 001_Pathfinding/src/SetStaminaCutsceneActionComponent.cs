/*
 * Sets the character's stamina directly. With valueAsRatio, staminaValue scales MaxStamina, so
 * 0.25 of 200 gives 50; otherwise the value is used as an absolute amount.
 */
using UnityEngine;

public class SetStaminaCutsceneActionComponent : ICharacterCutsceneActionComponent 
{
	public float staminaValue;
	public bool	valueAsRatio = false;
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		this.Character.CharacterModel.Stamina = CalculateNewStaminaValue();
	}
	
	private  float CalculateNewStaminaValue()
	{
		float newStaminaValue = valueAsRatio ? this.Character.CharacterModel.MaxStamina * staminaValue : staminaValue;
		return newStaminaValue;
	}
	
	#endregion
	
	
}
