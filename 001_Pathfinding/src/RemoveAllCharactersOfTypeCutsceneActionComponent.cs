/*
 * Destroys every character that has one of targetTypes or satisfies the targets predicates. All
 * matches are gathered before any character is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;


public class RemoveAllCharactersOfTypeCutsceneActionComponent : ICutsceneActionComponent 
{
	public CharacterType[] targetTypes;
	public CharacterPredicatesCollection targets;
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		List<ICharacter> charactersToDestroy = GameRoot.Instance.ObjectsManager.CharactersManager
			.GetCharacters(x=>targetTypes.Contains(x.CharacterType) || targets.Result(x));
		
		foreach (ICharacter character in charactersToDestroy)
		{
			character.Destroy();
		}
	}
	
	#endregion
}
