/*
 * Maps character types to drop prefabs set in the inspector. On Awake it broadcasts itself through
 * Messenger as an ICharactersDropObjectManager, so other code can ask which prefab a character
 * type drops.
 */
using System;
using UnityEngine;

public class CharactersDropObjectManagerComponent : MonoBehaviour, ICharactersDropObjectManager
{
    [Serializable]
    public class CharacterDropObject
    {
        public CharacterType characterType;
        public GameObject dropObjectPrefab;
    }

    public CharacterDropObject[] charactersDropObjects;

    void Awake()
    {
        var tmp_message = new CreationMessage<ICharactersDropObjectManager>(MessangerMessage.CharactersDropObjectManagerCreated, this);
        Messenger.Broadcast<CreationMessage<ICharactersDropObjectManager>>(MessangerMessage.CharactersDropObjectManagerCreated, tmp_message);
    }

    public GameObject GetDropObjectForCharacter(CharacterType characterType)
    {
        // If a type is listed twice, the first entry wins; a type that is not listed yields null.
        int tmp_index = Array.FindIndex(this.charactersDropObjects,
            x => x.characterType == characterType);

        if (tmp_index < 0)
        {
            return null;
        }

        return this.charactersDropObjects[tmp_index].dropObjectPrefab;
    }
}
