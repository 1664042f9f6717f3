/*
 * Spawns one character of characterType at this transform, in Awake or in Start as creationTime
 * selects, and none for any other setting. Creation goes through a CreateCharacter broadcast whose
 * callback hands back the new character. The character's health and stamina are then scaled by
 * their ratios.
 */
using UnityEngine;


	public class GenerateCharacterComponent : MonoBehaviour 
	{
		
		public CharacterType characterType;

		public float staminaRatio = 1.0f;

		public float healthRatio = 1.0f;

		public float growthRatio = 1.0f;

		public SceneLoadMethod creationTime = SceneLoadMethod.Start;

		
		//============================
		// Messages
		//============================
		
		void Awake()
		{
			if (creationTime == SceneLoadMethod.Awake)
			{
				GenerateCharacter(characterType, transform.position, transform.rotation);
			}
		}

		void Start()
		{
			if (creationTime == SceneLoadMethod.Start)
			{
				GenerateCharacter(characterType, transform.position, transform.rotation);
			}
		}


		//============================
		// Methods
		//============================

		ICharacter GenerateCharacter(CharacterType characterType, Vector3 position, Quaternion rotation)
		{
			var creationData = new CharacterCreationData();
			creationData.CharacterType = characterType;
			
			ICharacter createdCharacter = null;
			
			var msg = new CreateCharecterMessage(creationData, new Vector3Wrapper(position), new QuaternionWrapper(rotation), character => 
			{
				createdCharacter = character;
			});
			
			// The next lines need a listener to have run the callback during Broadcast; otherwise
			// createdCharacter is still null.
			Messenger.Broadcast(MessangerMessage.CreateCharacter, msg);

			// For example, MaxHealth 100 with healthRatio 0.5 starts the character at 50 health.
			createdCharacter.CharacterModel.Health = createdCharacter.CharacterModel.MaxHealth * healthRatio;
			createdCharacter.CharacterModel.Stamina = createdCharacter.CharacterModel.MaxStamina * staminaRatio;
			createdCharacter.CharacterModel.initialGrowthRatio = growthRatio;

			return createdCharacter;
		}
	}
