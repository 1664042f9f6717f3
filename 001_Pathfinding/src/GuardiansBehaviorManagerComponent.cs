/*
 * While the telepathy upgrade is active, each roundRibbonStepTime interval picks one allied caller
 * that remembers a threat or prey. It then sends the nearest suitable allied guardian to attack
 * the closest remembered character. Callers are visited round-robin through callerIndex, which
 * persists between steps. Guardians are ranked by squared distance to the caller. The first one
 * that can attack, is interruptable and does not hold the target in its unreachable-characters
 * memory receives a running AttackMoveBehavior, so at most one guardian is assigned per step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GuardiansBehaviorManagerComponent : MonoBehaviour
{
	public float roundRibbonStepTime = .1f;
	
	public CharacterPredicatesCollection telepathicCallers;
	public CharacterPredicatesCollection telepathicHelpers;
	
	/// <summary>
	/// Round-robin cursor into the caller list. It is reset to 0 whenever it reaches or passes the
	/// list's current count, so a shrinking list cannot leave it out of range.
	/// </summary>
	private int callerIndex;
	private float currentTime;
	
	private UpgradeTimeBasedProgressState TelepathyUpgrade
	{
		get;
		set;
	}
	
	private void Start()
	{
		TelepathyUpgrade = GameRoot.Instance.UpgradesManager.SkillTelephaty;
	}
	
	private void FixedUpdate ()
	{
		if(!TelepathyUpgrade.IsUpgraded)
			return;
		
		// Inside FixedUpdate, Unity reports the fixed time step here, so the countdown advances
		// once per physics step.
		currentTime -= Time.deltaTime;
		
		if(currentTime < 0)
		{
			// The timer is reset before the early returns, so a step that finds no caller or
			// guardian still waits the full interval.
			currentTime = roundRibbonStepTime;
			
			ICharactersRelationsManager relationManager = GameRoot.Instance.CharactersRelationsManager;
			List<ICharacter> callers = GameRoot.Instance.ObjectsManager.CharactersManager
				.GetCharacters(x => x.Enabled 
					&& telepathicCallers.Result(x)
					&& relationManager.GetPlayerRelation(x) == CharactersRelation.Ally);
			if(callers.Count == 0)
				return;
			
			List<ICharacter> guardians = GameRoot.Instance.ObjectsManager.CharactersManager
				.GetCharacters(x => x.Enabled 
					&& x.AgentAI.IsAutonomous.Value
					&& (x.AgentAI.Behavior == null || x.AgentAI.Behavior.Interruptable)
					&& telepathicHelpers.Result(x)
					&& relationManager.GetPlayerRelation(x) == CharactersRelation.Ally);
			if(guardians.Count == 0)
				return;
			
			// The index is advanced before use. With 3 callers, successive steps start at 1, 2, 0,
			// 1, and so on.
			callerIndex++;
			if(callerIndex >= callers.Count)
				callerIndex = 0;
			
			// Searches from callerIndex for a caller whose AI has senses and holds at least one
			// threat or prey memory.
			var caller = callers.FindFirstStartingAt(callerIndex, character =>
			{
				ISensesAI senses = character.AgentAI as ISensesAI;
				if(senses == null)
					return false;
				return senses.ThreatsMemory.Count > 0 || senses.PreysMemory.Count > 0;
			});
			if(caller == null)
				return;
			
			var foundThreatHolder = caller.AgentAI as ISensesAI;
			MemoryUnitAboutCharacter foundThreat = foundThreatHolder.ThreatsMemory.GetClosestCharacter();
			// Threats take priority; prey is used only when there is no closest threat.
			if(foundThreat == null)
			{
				MemoryUnitAboutCharacter foundPrey = foundThreatHolder.PreysMemory.GetClosestCharacter();
				if(foundPrey == null)
					return;
				
				foundThreat = foundPrey;
			}
			
			var callerPos = caller.Position;
			
			// Keyed by squared distance, which orders guardians by distance without taking square
			// roots; duplicate distances are allowed.
			SortedListWithDuplicates<float, ICharacter> sortedGuardians = new SortedListWithDuplicates<float, ICharacter>();
			foreach(var guardian in guardians)
				if(guardian != caller)
					sortedGuardians.Add((callerPos - guardian.Position).sqrMagnitude, guardian);
			
			foreach(var guardian in sortedGuardians.Values)
			{
				if(!guardian.CharacterModel.CanAttackEnemies)
					continue;
				
				if(guardian.AgentAI.Behavior != null && !guardian.AgentAI.Behavior.Interruptable)
					continue;
				
				UnreachableCharactersBlackBoxMemoryUnit unreachableCharactersMemory;
				if(guardian.AgentAI.Memory.TryRetrive(BlackBoxMemoryUnitIdentifier.UnreachableCharacters, out unreachableCharactersMemory)
					&& unreachableCharactersMemory.Contains(foundThreat.Character))
					continue;
				
				AttackMoveBehavior behavior = new AttackMoveBehavior(
					guardian.AgentAI,
	                new Vector3Character(foundThreat.Character),
	                false,
	                false,
						true);
				behavior.MovementType = MovementType.Running;
				// The behavior stops 0.2 units from the target character.
				behavior.SuccessfulDistanceFromTarget = 0.2f;
				
				guardian.AgentAI.Behavior = behavior;
				// Only the first qualifying guardian is assigned in each step.
				break;
			}
		}
	}
}
