/*
 * Heals every enabled character matching targetCharacters on a staggered schedule. Each gets a
 * random delay between minTime and maxTime before replenishEffect appears on it, and the replenish
 * lands replenishDelayAfterEffect seconds after that. OnTakeAction turns the matched characters
 * into ReplenishCharacterData entries. OnUpdate counts them down, keeps effects on their
 * characters and removes entries that are done. When no entries remain, the next update destroys
 * the spell object.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GlobalReplenishSpellComponent : BaseSpellComponent
{
	public CharacterPredicatesCollection targetCharacters;
	public float minTime = 0.0f;
	public float maxTime = 2;
	public GameObject replenishEffect;
	public float damagePerSecond = 2;
	public float incinerationDuration = 5;
	public float replenishDelayAfterEffect = 0.5f;

	private List<ReplenishCharacterData> ReplenishedCharactersDataList{ get; set;}

	/// <summary>
	/// Holds one character's countdowns and effect. The two flags are set once and never cleared.
	/// </summary>
	private class ReplenishCharacterData
	{
		public GameObject Effect{ get; set; }
		public float TimeLeftToReplenish{ get; set; }
		public float TimeLeftToEffect{ get; set; }
		public ICharacter Character{ get; set;}
		public bool EffectSpawned{ get; set; }
		public bool Replenished{ get; set; }
	}

	protected override void OnAwake ()
	{
		base.OnAwake ();
		// A missing effect fails at Awake instead of during the staggered updates.
		if (replenishEffect == null) 
		{
			throw new System.NullReferenceException("replenishEffect");
		}
	}

	protected override void OnTakeAction ()
	{
		base.OnTakeAction ();

		List<ICharacter> characters = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters (delegate(ICharacter obj) 
		                                                                                                {
			return obj.Enabled && targetCharacters.Result(obj);
		});

		ReplenishedCharactersDataList = characters.ConvertAll (
			delegate(ICharacter character) 
			{
				ReplenishCharacterData data = new ReplenishCharacterData ();
				data.Character = character;
				data.TimeLeftToEffect = UnityEngine.Random.Range (minTime, maxTime);
				// With a 0.3 second effect delay and replenishDelayAfterEffect 0.5, the replenish
				// lands at 0.8 seconds.
				data.TimeLeftToReplenish = data.TimeLeftToEffect + replenishDelayAfterEffect;
				return data;
			});
	}

	protected override void OnUpdate (float dTime)
	{
		base.OnUpdate (dTime);

		if (IsActionTaken == false) {
			return;
		}
		if (ReplenishedCharactersDataList.Count == 0) {
			ObjectUtils.Destroy (this.gameObject);
			return;
		}

		// Reverse order lets entries be removed in place without skipping the next one.
		for (int i = ReplenishedCharactersDataList.Count - 1; i >= 0; i--) 
		{
			// An entry is complete once it is healed and its earlier spawned effect has been
			// destroyed, which Unity reports as == null.
			if (ReplenishedCharactersDataList [i].EffectSpawned && ReplenishedCharactersDataList [i].Effect == null && ReplenishedCharactersDataList[i].Replenished) {
				ReplenishedCharactersDataList.RemoveAt (i);
				continue;
			}

			// A character lost before its effect spawned is dropped. Once the effect exists, its heal
			// is given up and the entry stays until the rule above removes it.
			if(ReplenishedCharactersDataList[i].Character.IsDestroyed || !ReplenishedCharactersDataList[i].Character.Enabled)
			{
				if (!ReplenishedCharactersDataList [i].EffectSpawned) {
					ReplenishedCharactersDataList.RemoveAt (i);
					continue;
				}
				ReplenishedCharactersDataList [i].Replenished = true;
			}

			// The effect follows the character each frame until the character is destroyed.
			if(!ReplenishedCharactersDataList [i].Character.IsDestroyed && ReplenishedCharactersDataList [i].Effect != null) {
				ReplenishedCharactersDataList [i].Effect.transform.position = ReplenishedCharactersDataList [i].Character.Position;
			}

			// Timers advance only for live, enabled characters, because the branch above already
			// handled the others.
			if(!ReplenishedCharactersDataList[i].Character.IsDestroyed && ReplenishedCharactersDataList[i].Character.Enabled)
			{
				if (!ReplenishedCharactersDataList [i].EffectSpawned) {
					ReplenishedCharactersDataList [i].TimeLeftToEffect -= dTime;

					if (ReplenishedCharactersDataList [i].TimeLeftToEffect <= 0) {
						ReplenishedCharactersDataList [i].EffectSpawned = true;
						ReplenishedCharactersDataList [i].Effect = SpawnEffect (ReplenishedCharactersDataList [i].Character);
					}
				}

				if (!ReplenishedCharactersDataList [i].Replenished) {
					ReplenishedCharactersDataList [i].TimeLeftToReplenish -= dTime;

					if (ReplenishedCharactersDataList [i].TimeLeftToReplenish <= 0) {
						ReplenishedCharactersDataList [i].Replenished = true;
						ReplenishSpellTargetComponent replenishSpellTarget = ObjectUtils.FindComponentDown<ReplenishSpellTargetComponent>(ReplenishedCharactersDataList[i].Character.AgentRoot.transform);
						// Characters without a replenish target receive nothing but still count as
						// replenished.
						if(replenishSpellTarget != null && replenishSpellTarget.ReplenishSpellTarget != null)
						{
							// Technology values are read at the moment each heal lands, not at
							// cast time.
							TechnologyData replenishTechnology = GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.Replenish);
							ReplenishSpellData data = new ReplenishSpellData(replenishTechnology.values);
							replenishSpellTarget.ReplenishSpellTarget.Replenish(data);
						}
					}
				}
			}
		}
	}

	private GameObject SpawnEffect(ICharacter character)
	{
		var gameObj = character.Position;
		var effect = Instantiate (this.replenishEffect, gameObj, Quaternion.identity) as GameObject;
		return effect;
	}
}
