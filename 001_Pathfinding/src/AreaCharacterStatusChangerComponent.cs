/*
 * Applies timed health and stamina changes to characters that stand inside the trigger colliders
 * at or below this object. Awake attaches a TriggerEventsComponent to each of those colliders and
 * subscribes one handler, which adds enabled, non-destroyed characters that pass the targets
 * predicates to a set. Update then advances two independent intervals. On each tick count it
 * applies the per-second rate times the interval length to every living character in the set. The
 * set is cleared at the end of every Update, so a character is affected only while trigger-stay
 * events keep adding it back.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Controls status of characters in area
/// </summary>
public class AreaCharacterStatusChangerComponent : MonoBehaviour
{
	public CharacterPredicatesCollection targets;
	
	public float healthChangePerSecond;
	public float healthChangeInterval;

	public float staminaChangePerSecond;
	public float staminaChangeInterval;
	/// <summary>
	/// Added to the stamina interval's CurrentTimeLeft in Awake, scaled by the interval length, so
	/// stamina ticks are offset from health ticks; for example, 0.5 with a 2 s interval adds 1 s.
	/// </summary>
	public float staminaIntervalShiftRatio = 0.5f;
	
	private HashSet<ICharacter> CharactersInArea { get; set; }
	private Interval HealthChangeInterval { get; set; }
	private Interval StaminaChangeInterval { get; set; }

	private void Awake()
	{
		// A zero or negative interval leaves HealthChangeInterval null, and Update then skips
		// health changes entirely.
		if (healthChangeInterval > 0)
		{
			HealthChangeInterval = new Interval(healthChangeInterval);
		}

		if (staminaChangeInterval > 0)
		{
			StaminaChangeInterval = new Interval(staminaChangeInterval);
			StaminaChangeInterval.CurrentTimeLeft += staminaIntervalShiftRatio * staminaChangeInterval;
		}

		CharactersInArea = new HashSet<ICharacter>();

		// Several colliders can report the same character in one frame; the HashSet keeps it once,
		// so it is changed only once per tick.
		List<Collider> colliderList = ObjectUtils.FindComponentsDown<Collider>(transform);
		foreach (Collider collider in colliderList)
		{
			TriggerEventsComponent triggerEvents = collider.gameObject.AddComponent<TriggerEventsComponent>();
			triggerEvents.TriggerStay += Trigger_TriggerStay;
		}
	}

	private void Trigger_TriggerStay(object sender, TriggerStayEventArgs args)
	{
		// Searching upward from the touching collider lets colliders on a character's child
		// objects still resolve to that character.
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
		if (HealthChangeInterval != null)
		{
			// The returned count is the number of ticks to apply this frame; zero means nothing
			// happens.
			int health_check_iterations_count = HealthChangeInterval.Update(Time.deltaTime);
			if (health_check_iterations_count != 0)
			{
				foreach (ICharacter character in CharactersInArea)
				{
					if (character.IsDestroyed || !character.Enabled)
					{
						continue;
					}

					IStatusAI statusAI = character.AgentAI as IStatusAI;
					if (statusAI != null && !statusAI.HealthStatus.IsDead)
					{
						// Amount is rate × ticks × interval, truncated toward zero. For example,
						// -10 per second, 1 tick and a 0.5 s interval give -5, which is negated
						// into SufferDamage(5); -3 per second over 0.5 s gives -1.5, which becomes
						// -1.
						int healthChangeAmount = (int)(healthChangePerSecond * health_check_iterations_count * healthChangeInterval);
						if (healthChangePerSecond < 0f)
						{
							statusAI.SufferDamage(-healthChangeAmount);
						}
						else
						{
							statusAI.ReplenishHealth(healthChangeAmount);
						}
					}
				}
			}
		}

		if (StaminaChangeInterval != null)
		{
			int stamina_check_iterations_count = StaminaChangeInterval.Update(Time.deltaTime);
			if (stamina_check_iterations_count != 0)
			{
				foreach (ICharacter character in CharactersInArea)
				{
					if (character.IsDestroyed || !character.Enabled)
					{
						continue;
					}

					IStatusAI statusAI = character.AgentAI as IStatusAI;
					if (statusAI != null && !statusAI.HealthStatus.IsDead)
					{
						int staminaChangeAmount = (int)(staminaChangePerSecond * stamina_check_iterations_count * staminaChangeInterval);
						if (staminaChangePerSecond < 0f)
						{
							statusAI.SufferStamina(-staminaChangeAmount);
						}
						else
						{
							statusAI.ReplenishStamina(staminaChangeAmount);
						}
					}
				}
			}
		}

		// Emptied so that only characters reported by trigger-stay events before the next Update
		// are affected.
		CharactersInArea.Clear();
	}
}
