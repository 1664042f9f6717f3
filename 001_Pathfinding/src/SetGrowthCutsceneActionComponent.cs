/*
 * Sets the growth ratio of every character that matches the targets predicates. The growthStadium
 * value, 1 by default, is passed straight to each character model's SetGrowthRatio.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetGrowthCutsceneActionComponent : ICutsceneActionComponent 
{
	public CharacterPredicatesCollection targets;
	public float					growthStadium = 1f;
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		List<ICharacter> characters = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(x=>targets.Result(x));
		
		foreach(ICharacter character in characters)
		{
			character.CharacterModel.SetGrowthRatio(growthStadium);
		}
	}
	
	#endregion
	
	
}
