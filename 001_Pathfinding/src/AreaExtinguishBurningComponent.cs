/*
 * Puts out fire on characters inside the trigger colliders at or below this object. It uses the
 * same collect-then-clear pattern as the status changer. Trigger-stay events fill a set of
 * enabled, non-destroyed characters that pass the targets predicates. When CheckInterval reports
 * ticks, StopBurning is called on each character in the set that is currently burning.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Controls burning of characters in area
/// </summary>
public class AreaExtinguishBurningComponent : MonoBehaviour
{
	public CharacterPredicatesCollection targets;
	
	public float checkInterval;
	
	private HashSet<ICharacter> CharactersInArea { get; set; }
	private Interval CheckInterval { get; set; }

	private void Awake()
	{
		// A zero or negative checkInterval leaves CheckInterval null, which turns extinguishing
		// off.
		if (checkInterval > 0)
		{
			CheckInterval = new Interval(checkInterval);
		}

		CharactersInArea = new HashSet<ICharacter>();

		List<Collider> colliderList = ObjectUtils.FindComponentsDown<Collider>(transform);
		foreach (Collider collider in colliderList)
		{
			TriggerEventsComponent triggerEvents = collider.gameObject.AddComponent<TriggerEventsComponent>();
			triggerEvents.TriggerStay += Trigger_TriggerStay;
		}
	}

	private void Trigger_TriggerStay(object sender, TriggerStayEventArgs args)
	{
		ICharacterComponent characterComponent = ObjectUtils.FindComponentUp<ICharacterComponent>(args.Other.transform);
		
		if (characterComponent == null)
		{
			return;
		}

		ICharacter character = characterComponent.Character;
		if (character.IsDestroyed || !character.Enabled)
		{
			return;
		}

		if (!targets.Result(character))
		{
			return;
		}

		CharactersInArea.Add(character);
	}
	
	private void Update()
	{
		if (CheckInterval != null)
		{
			int check_iterations_count = CheckInterval.Update(Time.deltaTime);
			if (check_iterations_count != 0)
			{
				foreach (ICharacter character in CharactersInArea)
				{
					if (character.IsDestroyed || !character.Enabled)
					{
						continue;
					}

					if (character.CharacterModel.IsBurning.Value)
					{
						character.CharacterModel.StopBurning();
					}
				}
			}
		}

		// Cleared every frame, whether or not a tick occurred, so only characters still reported
		// by trigger-stay events are checked.
		CharactersInArea.Clear();
	}
}
