/*
 * Lets other code assign the component's Character from outside.
 */
using UnityEngine;


public class SetableCharacterComponent : ICharacterComponent
{

	// Methods

	public void SetCharacter(ICharacter character)
	{
		this.Character = character;
	}
}
