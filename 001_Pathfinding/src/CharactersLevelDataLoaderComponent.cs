/*
 * Saves and restores the level's characters for the level-data serializer manager, which this
 * component joins in Awake. On save, each character the characters manager returns becomes a
 * CharacterObjectData holding its type, position and agent-root rotation, wrapped with its type
 * name as the label. On load, that snapshot becomes a CreateCharacter message, so the character is
 * rebuilt by whichever listener handles the message, not by this class.
 */
using System;
using UnityEngine;

public class CharacterObjectData
{
	public Vector3 Position { get; set; }

	public Quaternion Orientation {get;set;}

	public CharacterType CharacterType { get; set; }

	public CharacterObjectData()
	{
	}

	public CharacterObjectData(ICharacter character)
	{
		CharacterType = character.CharacterType;
		Position = character.Position;
		// Orientation comes from the agent root's transform, while position comes from the
		// character's own Position property.
		Orientation = character.AgentRoot.transform.rotation;
	}
}

public class CharactersLevelDataLoaderComponent : MonoBehaviour, ILevelObjectDataLoader
{
	void Awake()
	{
		GameRoot.Instance.LevelDataSerializersManager.AddSerializer(this);
	}

	public Type[] SupportedTypes
	{
		get
		{
			return new[]{typeof(CharacterObjectData)};
		}
	}

	public bool CanLoad(SerializableLevelObjectData obj)
	{
		return obj.ObjectData is CharacterObjectData;
	}

	public object Load(SerializableLevelObjectData obj)
	{
		return RecreateCharacter(obj);
	}

	public SerializableLevelObjectData[] GetSerializationObjects()
	{
		// The always-true predicate selects every character.
		ICharacter[] characters = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(x => true).ToArray();
		var res = characters.Convert(x => ConvertCharacterToSerializableLevelObjectData(x));

		return res;
	}

	private SerializableLevelObjectData ConvertCharacterToSerializableLevelObjectData(ICharacter character)
	{
		CharacterObjectData objData = new CharacterObjectData(character);
		// The character type's name is used as the label of the serialized entry.
		SerializableLevelObjectData res = new SerializableLevelObjectData(character.CharacterType.ToString(), objData);
		return res;
	}


	private ICharacter RecreateCharacter(SerializableLevelObjectData serializedStructure)
	{
		ICharacter createdCharacter = null;
		CharacterObjectData characterObjectData = serializedStructure.ObjectData as CharacterObjectData;

		CharacterCreationData characterData = new CharacterCreationData();
		characterData.CharacterType = characterObjectData.CharacterType;

		 CreateCharecterMessage message = new CreateCharecterMessage(
		 	characterData,
		 	new Vector3Wrapper(characterObjectData.Position),
		 	new QuaternionWrapper(characterObjectData.Orientation),
		 	character => {createdCharacter = character;}
		 );

		 Messenger.Broadcast(MessangerMessage.CreateCharacter, message);

		// Holds the character only if a listener ran the callback before Broadcast returned;
		// otherwise this is null.
		return createdCharacter;

	}
}
