/*
 * Keeps up to maxCharactersOfTypeCount characters of one type alive by spawning at most one at
 * this transform each time a randomized refresh interval elapses. Start reads the count from
 * CharactersManager, and CharacterCreated and CharacterDestroyed messages then keep it current, so
 * it covers every character of the type, not just those spawned here. Each interval length is
 * refreshIntervalTime evaluated at the elapsed time and varied by refreshIntervalDeviation.
 */
using System;
using UnityEngine;


	public class GenerateCharactersWhenMissingComponent : MonoBehaviour 
	{
		
		public CharacterType characterType;
	
		public int maxCharactersOfTypeCount = 5;
		
		public AnimationCurve refreshIntervalTime = AnimationCurve.Linear(0.0f, 2.0f, 1.0f, 2.0f);
		
		public float refreshIntervalDeviation = 0.1f;
		
		public float staminaRatio = 1.0f;
		
		public float healthRatio = 1.0f;

		public float growthRatio = 1.0f;


		//============================
		// Attributes
		//============================
		
		Interval RefreshInterval {get; set;}

		int SpecifiedCharactersCount {get; set;}
		
		float CurrentTime {get; set;}
		
		
		//============================
		// Messages
		//============================
		
		void Start()
		{
			RefreshInterval = new Interval(MathUtils.RandomDeviation(refreshIntervalTime.Evaluate(0), refreshIntervalDeviation));

			SpecifiedCharactersCount = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(x => x.CharacterType == characterType).Count;
			
			Messenger.AddListener<CreationMessage<ICharacter>>(MessangerMessage.CharacterCreated, Messenger_CharacterCreated);
			Messenger.AddListener<DestroyedMessage<ICharacter>>(MessangerMessage.CharacterDestroyed, Messenger_CharacterDestroyed);
		}

		void Messenger_CharacterCreated (CreationMessage<ICharacter> message)
		{
			if (message.GetObject().CharacterType == characterType)
				SpecifiedCharactersCount++;
		}
		
		void Messenger_CharacterDestroyed (DestroyedMessage<ICharacter> message)
		{
			if (message.GetObject().CharacterType == characterType)
				SpecifiedCharactersCount--;
		}
		
		void Update()
		{
			var deltaTime = Time.deltaTime;
			
			// Frames with zero delta, such as while paused, advance neither the clock nor the
			// interval.
			if (deltaTime.Equals(0))
				return;
			
			CurrentTime += deltaTime;

			if (RefreshInterval.Update(deltaTime) > 0)
			{
				// The next length is read from the curve at the current time; the default curve is
				// flat at 2 seconds before the deviation is applied.
				RefreshInterval.IntervalValue = 
						MathUtils.RandomDeviation(
							refreshIntervalTime.Evaluate(CurrentTime), 
							refreshIntervalDeviation);

				RefreshInterval.Reset();
				
				// Only one character is created per elapsed interval, so filling a gap of three
				// takes three intervals.
				if (SpecifiedCharactersCount < maxCharactersOfTypeCount)
				{
					GenerateCharacter(characterType, transform.position, transform.rotation);
				}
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
			
			// As with the one-shot spawner, the callback must run inside Broadcast or the next
			// line meets a null character.
			Messenger.Broadcast(MessangerMessage.CreateCharacter, msg);
			
			createdCharacter.CharacterModel.Health = createdCharacter.CharacterModel.MaxHealth * healthRatio;
			createdCharacter.CharacterModel.Stamina = createdCharacter.CharacterModel.MaxStamina * staminaRatio;
			createdCharacter.CharacterModel.initialGrowthRatio = growthRatio;

			return createdCharacter;
		}
	}
