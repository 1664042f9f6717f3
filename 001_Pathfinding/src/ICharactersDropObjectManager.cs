/*
 * Gives the GameObject that a character of a given type drops.
 */
using UnityEngine;
public interface ICharactersDropObjectManager
{
    GameObject GetDropObjectForCharacter(CharacterType characterType);
}
