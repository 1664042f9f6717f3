/*
 * Burns every enabled character whose relation to the player is listed, each on its own random
 * schedule. An effect appears after a random delay between minTime and maxTime, and the burn lands
 * incinerationDelayAfterEffect later. OnTakeAction builds one IncineratedCharacterData per
 * character. OnUpdate advances those timers, makes each effect follow its character, and drops
 * entries once they are burned and their effect is gone. The spell object is destroyed on the
 * first update that finds the list empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GlobalIncinerateCharactersSpellComponent : BaseSpellComponent
{
	public CharactersRelation[] relationToPlayerTargets;
	public float minTime = 0.0f;
	public float maxTime = 2;
	public GameObject incinerationEffect;
	public float damagePerSecond = 2;
	public float incinerationDuration = 5;
	public float incinerationDelayAfterEffect = 0.5f;

	private List<IncineratedCharacterData> IncineratedCharactersDataList{ get; set;}

	private BurnSpellData BurnSpellData{ get; set;}



	/// <summary>
	/// Holds per-character state. EffectSpawned and Incinerated are only ever set to true.
	/// </summary>
	private class IncineratedCharacterData
	{
		public GameObject Effect{ get; set; }
		public float TimeLeftToIncinerate{ get; set; }
		public float TimeLeftToEffect{ get; set; }
		public ICharacter Character{ get; set;}
		public bool EffectSpawned{ get; set; }
		public bool Incinerated{ get; set; }
	}

	protected override void OnAwake ()
	{
		base.OnAwake ();
		if (incinerationEffect == null) 
		{
			throw new System.NullReferenceException("incinerationEffect");
		}
		// The burn parameters come from the inspector values here rather than from technology
		// data, and every target shares them.
		BurnSpellData = new BurnSpellData (new float[]{ 0, damagePerSecond, incinerationDuration }, 0);
	}

	protected override void OnTakeAction ()
	{
		base.OnTakeAction ();

		ICharactersRelationsManager relationsManager = GameRoot.Instance.CharactersRelationsManager;
		List<ICharacter> characters = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters (delegate(ICharacter obj) 
		{
			return obj.Enabled && Extensions.Contains (this.relationToPlayerTargets, relationsManager.GetPlayerRelation (obj));
		});

		IncineratedCharactersDataList = characters.ConvertAll (
			delegate(ICharacter character) 
			{
				IncineratedCharacterData data = new IncineratedCharacterData ();
				data.Character = character;
				data.TimeLeftToEffect = UnityEngine.Random.Range (minTime, maxTime);
				// For example, an effect delay of 1.2 with incinerationDelayAfterEffect 0.5 burns
				// the character at 1.7 seconds.
				data.TimeLeftToIncinerate = data.TimeLeftToEffect + incinerationDelayAfterEffect;
				return data;
			});
	}

	protected override void OnUpdate (float dTime)
	{
		base.OnUpdate (dTime);

		if (IsActionTaken == false) {
			return;
		}
		// This is also reached on the first update when no character matched.
		if (IncineratedCharactersDataList.Count == 0) {
			ObjectUtils.Destroy (this.gameObject);
			return;
		}

		// Walks backwards so RemoveAt does not shift entries not yet visited.
		for (int i = IncineratedCharactersDataList.Count - 1; i >= 0; i--) 
		{
			// Unity's == treats a destroyed effect as null, so the entry leaves once its effect
			// has been destroyed after the burn.
			if (IncineratedCharactersDataList [i].EffectSpawned && IncineratedCharactersDataList [i].Effect == null && IncineratedCharactersDataList[i].Incinerated) {
				IncineratedCharactersDataList.RemoveAt (i);
				continue;
			}

			// A character lost before its effect spawned is dropped. Once the effect exists, its burn
			// is given up and the entry stays until the rule above removes it.
			if(IncineratedCharactersDataList[i].Character.IsDestroyed || !IncineratedCharactersDataList[i].Character.Enabled)
			{
				if (!IncineratedCharactersDataList [i].EffectSpawned) {
					IncineratedCharactersDataList.RemoveAt (i);
					continue;
				}
				IncineratedCharactersDataList [i].Incinerated = true;
			}

			if(!IncineratedCharactersDataList [i].Character.IsDestroyed && IncineratedCharactersDataList [i].Effect != null) {
				// Keeps the effect on the character while it moves.
				IncineratedCharactersDataList [i].Effect.transform.position = IncineratedCharactersDataList [i].Character.Position;
			}

			if(!IncineratedCharactersDataList[i].Character.IsDestroyed && IncineratedCharactersDataList[i].Character.Enabled)
			{
				if (!IncineratedCharactersDataList [i].EffectSpawned) {
					IncineratedCharactersDataList [i].TimeLeftToEffect -= dTime;

					if (IncineratedCharactersDataList [i].TimeLeftToEffect <= 0) {
						IncineratedCharactersDataList [i].EffectSpawned = true;
						IncineratedCharactersDataList [i].Effect = SpawnEffect (IncineratedCharactersDataList [i].Character);
					}
				}

				if (!IncineratedCharactersDataList [i].Incinerated) {
					IncineratedCharactersDataList [i].TimeLeftToIncinerate -= dTime;

					if (IncineratedCharactersDataList [i].TimeLeftToIncinerate <= 0) {
						IncineratedCharactersDataList [i].Incinerated = true;
						// The component is looked up only when the burn is due. Characters without
						// one still count as incinerated.
						BurnSpellTargetComponent burnSpellTarget = ObjectUtils.FindComponentDown<BurnSpellTargetComponent>(IncineratedCharactersDataList[i].Character.AgentRoot.transform);
						if(burnSpellTarget != null && burnSpellTarget.BurnSpellTarget != null)
						{
							// No origin position is passed for this burn.
							burnSpellTarget.BurnSpellTarget.Burn(BurnSpellData, null);
						}
					}
				}
			}
		}
	}

	private GameObject SpawnEffect(ICharacter character)
	{
		var gameObj = character.Position;
		var effect = Instantiate (this.incinerationEffect, gameObj, Quaternion.identity) as GameObject;
		return effect;
	}
}
