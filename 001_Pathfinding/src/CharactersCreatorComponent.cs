/*
 * Spawns characters in response to create-character messages. Each message names a character type,
 * which is matched against the configured type-to-prefab table. The prefab is instantiated at the
 * message's spawn point and rotation, and the new character is passed to the message's optional
 * callback.
 */
using UnityEngine;
using System;

public class CharactersCreatorComponent : MonoBehaviour{

    [Serializable]
    public class CharacterPrefab {
        public CharacterType characterType;
        public GameObject characterPrefab;
    }

    public CharacterPrefab[] creatableCharacters;

    
    private void Awake() {
        Messenger.AddListener<CreateCharecterMessage>(MessangerMessage.CreateCharacter, CreateCharacter);
    }

    private void CreateCharacter(CreateCharecterMessage message) {
        var characterData = message.CharacterCreationData;
        // Array.Find returns the first entry with a matching type, so a duplicated type only ever
        // uses its earlier entry. No match gives null.
        var characterPrefab = Array.Find(creatableCharacters, item => item.characterType == characterData.CharacterType);
        if (characterPrefab == null) {
            throw new GameException(string.Format("Character to create '{0}' not found in available prefabs", characterData.CharacterType));
        }

        var prefab = characterPrefab.characterPrefab;
        if (prefab == null) {
            throw new NullReferenceException(string.Format("No prefab for {0}", characterPrefab.characterType));
        }

        var spawnPoint = message.SpawnPoint;
        if (spawnPoint == null) {
            throw new NullReferenceException("spawnPoint");
        }
        // The point and the rotation must both be present and available. Any failed check throws
        // before anything is instantiated.
        if (!spawnPoint.IsAvailable) {
            throw new GameException("spawnPoint not available");
        }

        var spawnRotation = message.SpawnRotation;
        if (spawnRotation == null) {
            throw new NullReferenceException("spawnRotation");
        }
        if (!spawnRotation.IsAvailable) {
            throw new GameException("spawnRotation not available");
        }

        var go = Instantiate(prefab, spawnPoint.Vector3, spawnRotation.Quaternion) as GameObject;
        var character = go.SafeGetComponent<ICharacterComponent>().Character;
        // The callback runs only after instantiation has succeeded, and it receives the character
        // found on the new object.
        if (message.OnCreated != null) {
            message.OnCreated(character);
        }
    }
}
