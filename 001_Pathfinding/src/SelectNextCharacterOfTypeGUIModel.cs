/*
 * On each action, selects the next selectable character whose type is in the given list, cycling
 * through the current matches.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class SelectNextCharacterOfTypeGUIModel : BaseControlGUIModel
{
	int lastIndex = -1;

	public SelectNextCharacterOfTypeGUIModel(CharacterType[] characterTypes)
		: base()
	{
		CharacterTypesToSelect = characterTypes;
	}
	
	private CharacterType[] CharacterTypesToSelect
	{
		get;
		set;
	}

	protected override void OnAction()
	{
		List<ICharacter> characters = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters( x => CharacterTypesToSelect.Contains(x.CharacterType) && x.IsSelectable.Value);

		if(characters.Count == 0)
		{
			return;
		}

		// Wraps to the start: with 3 matches, lastIndex 2 advances to 3 and resets to 0. It also
		// resets to 0 if the list has shrunk to or below the old index.
		++lastIndex;
		if(characters.Count <= lastIndex)
		{
			lastIndex = 0; 
		}

		var character = characters[lastIndex];
		var selectableComponent = ObjectUtils.FindComponentUp<SelectionAwareComponent>(character.AgentRoot.transform);
		if(selectableComponent != null && selectableComponent.IsSelectable())
		{
			selectableComponent.Select();
		}
	}
}
