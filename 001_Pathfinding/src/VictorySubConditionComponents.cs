/*
 * Concrete objectives derive their state from game data: stored bio mass reaching a target, a
 * builder manager reporting completion, or counts of characters that match predicates, for one
 * predicate set or for several at once. Each one resolves its localized format in OnStart,
 * subscribes to its data source, and sends every change through UpdateState. UpdateState rewrites
 * the objective text and then sets VictoryConditionState. Registration with the parent follows in
 * the inherited Start once OnStart returns. With signalOnce set, the first qualifying signal
 * freezes both the text and the state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class BioMassCountVictorySubConditionComponent : IVictorySubConditionComponent
{
	public bool signalOnce;
	public int targetBioMass = 100;
	
	public string format = "Gether Bio Mass - {0} from {1} collected";
	public string formatKey = string.Empty;

	protected override void OnStart()
	{
		if (!string.IsNullOrEmpty(formatKey))
			format = GameRoot.Instance.TextManager.GetText(formatKey);

		base.OnStart();

		UpdateState();

		GameRoot.Instance.ResourcesManager.BioMassStorageManager.CurrentAmmount.ValueChanged += BioMassAmmount_ValueChanged;
	}

	#region Event Handlers

	private void BioMassAmmount_ValueChanged(object sender, ValueChangedEventArgs<int> args)
	{
		UpdateState();
	}

	#endregion
	
	private void UpdateState()
	{
		// With signalOnce, later changes are skipped once Victory is reached, so spending bio mass
		// below the target does not take the win back.
		if (signalOnce)
			if (victoryConditionState != ObjectiveState.Unresolved)
				return;

		int participants = GameRoot.Instance.ResourcesManager.BioMassStorageManager.CurrentAmmount.Value;
		// Clamping only affects the shown number: 130 stored with a target of 100 shows "100 from
		// 100".
		participants = Mathf.Min(participants, targetBioMass);

		text.SetByPassReadOnly(string.Format(format, participants, targetBioMass));
		
		if (participants >= targetBioMass)
			VictoryConditionState = ObjectiveState.Victory;
		else
			VictoryConditionState = ObjectiveState.Unresolved;
	}
}

public class BuilderCollectibleObjectsCollectorCompletedVictorySubConditionComponent : IVictorySubConditionComponent
{
	public BuilderCollectibleObjectsCollectorManagerComponent builderCollectibleObjectsCollectorManager;

	public bool signalOnce;
	
	public string format = "Complete builder! {0} / {1}";
	public string formatKey = string.Empty;
	
	protected override void OnStart()
	{
		// Throwing here happens before the inherited Start registers the objective, so a missing
		// manager keeps it out of the parent's lists.
		if (builderCollectibleObjectsCollectorManager == null)
			throw new NullReferenceException("builderCollectibleObjectsCollectorManager");

		if (!string.IsNullOrEmpty(formatKey))
			format = GameRoot.Instance.TextManager.GetText(formatKey);

		base.OnStart();
		
		builderCollectibleObjectsCollectorManager.IsCompleted.ValueChanged += BuilderIsCompleted_ValueChanged;

		builderCollectibleObjectsCollectorManager.ElementsPlaced.ValueChanged += ElementsPlaced_ValueChanged;
		UpdateState();
	}
	#region Event Handlers
	private void ElementsPlaced_ValueChanged(object sender, ValueChangedEventArgs<int> e)
	{
		UpdateState();
	}

	private void BuilderIsCompleted_ValueChanged(object sender, ValueChangedEventArgs<bool> e)
	{
		UpdateState();
	}
	#endregion
	
	private void UpdateState()
	{
		if (signalOnce)
			if (victoryConditionState != ObjectiveState.Unresolved)
				return;
		
		// The text shows placed elements against consecutiveElements.Length, while the state
		// depends only on IsCompleted.
		text.SetByPassReadOnly(string.Format(format, builderCollectibleObjectsCollectorManager.ElementsPlaced.Value, builderCollectibleObjectsCollectorManager.consecutiveElements.Length));
		
		if (builderCollectibleObjectsCollectorManager.IsCompleted.Value)
			VictoryConditionState = ObjectiveState.Victory;
		else
			VictoryConditionState = ObjectiveState.Unresolved;
	}
}

public class CharactersCountExtendedVictorySubConditionComponent : IVictorySubConditionComponent
{
	public CharacterCountConditionData[] charactersCountConditions;
	/// <summary>
	/// One counted group: a character belongs to it when the predicate collection accepts it and,
	/// if mustBeAdult is set, its model is fully grown.
	/// </summary>
	[Serializable]
	public class CharacterCountConditionData
	{
		public bool mustBeAdult;
		public CharacterPredicatesCollection targetCharacters;

		public EqualityType equality = EqualityType.Equal;
		public int targetCharactersCount = 1;

		public bool IsCharacterImportant(ICharacter character)
		{
			if (mustBeAdult)
			    return (character.CharacterModel.IsFullyGrown) && targetCharacters.Result(character);
            else
                return targetCharacters.Result(character); 
		}
	}

	/// <summary>
	/// State reported when every group's comparison holds; signalConditionUnresolvedAs is reported
	/// otherwise. OnStart rejects equal values, since both outcomes would then give the same state.
	/// </summary>
	public ObjectiveState signalConditionAs = ObjectiveState.Victory;
	public ObjectiveState signalConditionUnresolvedAs;

	/// <summary>
	/// When set, no state is reported until the computed state first equals
	/// startSignalingAfterSpecifiedCondition; from then on every update reports.
	/// </summary>
	public bool mustSignalSpecifiedConditionFirst;
	public ObjectiveState startSignalingAfterSpecifiedCondition;

	public bool signalOnce;
	
	public string format = "Characters - {0} from {1}";
	public string formatKey = string.Empty;

	bool Signaled
	{
		get;
		set;
	}
	bool SignalingEnabled
	{
		get;
		set;
	}

	List<ICharacter>[] CharactersPerData
	{
		get;
		set;
	}

	protected override void OnAwake()
	{
		SignalingEnabled = !mustSignalSpecifiedConditionFirst;

		// One list per group, in the same order as charactersCountConditions; OnAwake builds them
		// before base.OnAwake runs.
		CharactersPerData = new List<ICharacter>[charactersCountConditions.Length];
		for (int i = 0; i < CharactersPerData.Length; i++)
			CharactersPerData[i] = new List<ICharacter>();

		base.OnAwake();
	}

	protected override void OnStart()
	{
		if (signalConditionAs == signalConditionUnresolvedAs)
			throw new GameException("signalConditionAs cannot be equal to signalConditionUnresolvedAs");

		if (!string.IsNullOrEmpty(formatKey))
			format = GameRoot.Instance.TextManager.GetText(formatKey);

		base.OnStart(); 

		Messenger.AddListener<CreationMessage<ICharacter>>(MessangerMessage.CharacterCreated, CharacterCreated);
		Messenger.AddListener<DestroyedMessage<ICharacter>>(MessangerMessage.CharacterDestroyed, CharacterDestroyed);
		// Growth changes matter because mustBeAdult groups depend on IsFullyGrown.
		Messenger.AddListener<CharacterValueChangedMessage<float>>(MessangerMessage.CharacterGrowthChanged, Messenger_CharacterGrowthChanged);

		UpdateData();
		UpdateState();
	}
	#region Event handling
	private void Messenger_CharacterGrowthChanged(CharacterValueChangedMessage<float> message)
	{
		// Only characters belonging to at least one group trigger a full recount of every group.
		if (IsCharacterImportant(message.Character))
		{
			UpdateData();
			UpdateState();
		}
	}

	private void CharacterCreated(CreationMessage<ICharacter> message)
	{
		if (IsCharacterImportant(message.GetObject()))
		{
			UpdateData();
			UpdateState();
		}
	}
	private void CharacterDestroyed(DestroyedMessage<ICharacter> message)
	{
		if (IsCharacterImportant(message.GetObject()))
		{
			UpdateData();
			UpdateState();
		}
	}
	#endregion

	private bool IsCharacterImportant(ICharacter character)
	{
		for (int i = 0; i < charactersCountConditions.Length; i++)
			if (charactersCountConditions[i].IsCharacterImportant(character))
				return true;
		return false;
	}
	private void UpdateData()
	{
		// Each group's list is rebuilt from the characters manager on every call rather than
		// adjusted per message.
		for (int i = 0; i < charactersCountConditions.Length; i++)
			CharactersPerData[i] = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(delegate(ICharacter x){ return charactersCountConditions[i].IsCharacterImportant(x); });
	}
	
	private void UpdateState()
	{
		if (signalOnce)
			if (Signaled)
				return;
		
		// Each group fills two format slots: {2k} gets its count capped at the target and {2k+1}
		// gets the target. Two groups with counts 3 and 7 and targets 5 and 5 give 3, 5, 5, 5.
		object[] param = new object[charactersCountConditions.Length * 2];
		bool equals = true;
		for (int i = 0; i < charactersCountConditions.Length; i++)
		{
			int targetCount = charactersCountConditions[i].targetCharactersCount;
			param[i * 2] = Mathf.Min(CharactersPerData[i].Count, targetCount); 
			param[i * 2 + 1] = targetCount; 
			// The comparison uses the uncapped count, and equals stays true only when every group
			// passes.
			equals = equals && EqualityTypeUtils.Compare(CharactersPerData[i].Count, targetCount, charactersCountConditions[i].equality); 
		}

		text.SetByPassReadOnly(string.Format(format, param));   
		
		ObjectiveState conditionState;
		if (equals) conditionState = signalConditionAs;
		else conditionState = signalConditionUnresolvedAs;
		
		// Example: with Victory for a match, Failed otherwise, and Victory as the start state,
		// Failed is not reported until the count has matched once.
		if (!SignalingEnabled)
			if (mustSignalSpecifiedConditionFirst)
				if (conditionState == startSignalingAfterSpecifiedCondition)
					SignalingEnabled = true;
		
		if (SignalingEnabled)
		{
			VictoryConditionState = conditionState;
			
			// Signaled is set only when the reported state is the match state, so a non-match
			// never freezes the objective.
			if (signalOnce)
				if (VictoryConditionState == signalConditionAs)
					Signaled = true;
		}
	}
}

public class CharactersCountVictorySubConditionComponent : IVictorySubConditionComponent
{
	public ObjectiveState signalConditionAs = ObjectiveState.Victory;
	public ObjectiveState signalConditionUnresolvedAs;
	public CharacterPredicatesCollection targetCharacters;

	public EqualityType equality = EqualityType.Equal;
	public int targetCharactersCount = 1;

	public bool mustSignalSpecifiedConditionFirst;
	public ObjectiveState startSignalingAfterSpecifiedCondition;

	public bool signalOnce;
	
	public string format = "Characters - {0} from {1}";
	public string formatKey = string.Empty;
	
	bool Signaled
	{
		get;
		set;
	}
	bool SignalingEnabled
	{
		get;
		set;
	}
	
	List<ICharacter> Characters
	{
		get;
		set;
	}
	
	protected override void OnAwake()
	{
		SignalingEnabled = !mustSignalSpecifiedConditionFirst;

		Characters = new List<ICharacter>();
		
		base.OnAwake();
	}
	
	protected override void OnStart()
	{
		if (signalConditionAs == signalConditionUnresolvedAs)
			throw new GameException("signalConditionAs cannot be equal to signalConditionUnresolvedAs");

		if (!string.IsNullOrEmpty(formatKey))
			format = GameRoot.Instance.TextManager.GetText(formatKey);

		base.OnStart();
		
		Messenger.AddListener<CreationMessage<ICharacter>>(MessangerMessage.CharacterCreated, CharacterCreated);
		Messenger.AddListener<DestroyedMessage<ICharacter>>(MessangerMessage.CharacterDestroyed, CharacterDestroyed);
		// Unlike the extended version, the list is filled once here and then kept current by
		// adding and removing characters as messages arrive.
		Characters.AddRange(GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(x => targetCharacters.Result(x)));
		
		UpdateState();
	}
	#region Event handling
	private void CharacterCreated(CreationMessage<ICharacter> message)
	{
		ICharacter character = message.GetObject();
		if (targetCharacters.Result(character))
		{
			Characters.Add(character);
			UpdateState();
		}
	}
	private void CharacterDestroyed(DestroyedMessage<ICharacter> message)
	{
		ICharacter character = message.GetObject();
		if (targetCharacters.Result(character))
		{
			// Removing a character that is not in the list leaves the list unchanged.
			Characters.Remove(character);
			UpdateState();
		}
	}
	#endregion
	
	private void UpdateState()
	{
		if (signalOnce)
			if (Signaled)
				return;
		
		// Format arguments are the raw count, the target and the count capped at the target, so
		// {0} may exceed {1} while {2} never does.
		text.SetByPassReadOnly(string.Format(format, Characters.Count, targetCharactersCount, Mathf.Min(Characters.Count, targetCharactersCount)));   
		
		bool equals = EqualityTypeUtils.Compare(Characters.Count, targetCharactersCount, equality);   
		ObjectiveState conditionState;
		if (equals) conditionState = signalConditionAs;
		else conditionState = signalConditionUnresolvedAs;
		
		if (!SignalingEnabled)
			if (mustSignalSpecifiedConditionFirst)
				if (conditionState == startSignalingAfterSpecifiedCondition)
					SignalingEnabled = true;
		
		if (SignalingEnabled)
		{
			VictoryConditionState = conditionState;
			
			if (signalOnce)
				if (VictoryConditionState == signalConditionAs)
					Signaled = true;
		}
	}
}
