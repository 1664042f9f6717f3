/*
 * Binds names to characters that already exist in the game. Entries are grouped by character type,
 * and within each group the i-th entry is registered with the i-th character of that type returned
 * by the characters manager. Null or empty data registers nothing.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class RegisterExistingCharactersCutsceneActionComponent : ICutsceneActionComponent 
{
	public CharacterRegisterationData[] charactersData;
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction(ICutsceneController controller)
	{
		base.OnDoAction(controller);
		
		if (charactersData == null || charactersData.Length == 0)
		{
			return;
		}
		
		CharacterRegisterationData[][] dataGroupedByTypes = charactersData.GroupBy(x=>x.characterType).Select(group=>group.ToArray()).ToArray();
		
		foreach(CharacterRegisterationData[] dataArray in dataGroupedByTypes)
		{
			CharacterType currentCharacterType = dataArray[0].characterType;
			List<ICharacter> charactersOfSpecifeidType = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(x=>x.CharacterType == currentCharacterType);
			
			// For example, two entries of one type need at least two characters of that type. With
			// only one, the exception is thrown and later groups are not processed, but groups
			// handled earlier stay registered.
			if (charactersOfSpecifeidType.Count < dataArray.Length)
			{
				throw new GameException("Not enought characters of type: " + currentCharacterType + " in game.");
			}
			
			for(int i=0; i<dataArray.Length; i++)
			{
				controller.RegisterObject(dataArray[i].registerationName, charactersOfSpecifeidType[i]);
			}
		}
		
	}
	
	#endregion
	
	
	
	[System.Serializable]
	public class CharacterRegisterationData
	{
		public CharacterType characterType;
		public string		 registerationName; 
	}
}
