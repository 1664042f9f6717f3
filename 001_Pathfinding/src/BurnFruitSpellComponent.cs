/*
 * Burns burn targets in a sphere around the spell and can make nearby creatures remember its
 * position as a threat, for burnDuration seconds after the action. OnTakeAction prepares the
 * shared BurnSpellData, the set of burned targets and the timer, then burns once. OnUpdate repeats
 * the burn and fear pulse every interval and destroys the object when time runs out.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BurnFruitSpellComponent : RangedSpellComponent
{
	public LayerMask targetLayer;
	public CharacterPredicatesCollection fearTarget;

	public float burnDuration = 1;
	public float interval = 0.5F;
	public bool spawnFear = true;
	public float spawnFearMargin = 2;
	public float fearTime = 2;
	public float fearDeviation = 0.1F;

	private float TimeLeft{ get; set;}

	private float CurrentIntervalTime{ get; set;}

	private BurnSpellData BurnSpellData{ get; set;}

	/// <summary>
	/// Targets already burned by this cast. UpdateState fills it and only OnTakeAction replaces it,
	/// so each target burns at most once per cast.
	/// </summary>
	private HashSet<BurnSpellTargetComponent> AlreadyBurningTargets{ get; set;}

	protected override void OnTakeAction ()
	{
		base.OnTakeAction ();

		TechnologyData technologyData = GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.FruitBurn);
		BurnSpellData = new BurnSpellData(technologyData, this.burnDuration);

		AlreadyBurningTargets = new HashSet<BurnSpellTargetComponent>();

		this.TimeLeft = this.burnDuration;

		UpdateState();
	}

	protected override void OnUpdate (float dTime)
	{
		base.OnUpdate (dTime);

		if (!IsActionTaken) 
		{
			return;
		}

		this.TimeLeft -= Time.deltaTime;
		// CurrentIntervalTime starts at zero, so the first update after the action already goes
		// negative and pulses again at once.
		CurrentIntervalTime -= Time.deltaTime;
		if(CurrentIntervalTime < 0)
		{
			UpdateState();
			CurrentIntervalTime = interval;
			if (this.spawnFear)
			{
				// Fear reaches past the burn sphere: with range 3 and spawnFearMargin 2, creatures
				// within 5 units are scared.
				var fearRange = this.range + this.spawnFearMargin;
				SpawnFearIntoCreatures (this.transform.position, fearRange);
			}
		}

		// This is checked after the pulse, so a pulse due on the last frame still runs before the
		// object is destroyed.
		if(this.TimeLeft < 0)
		{
			ObjectUtils.Destroy(gameObject);
			return;
		}
	}

	private void UpdateState()
	{
		HashSet<BurnSpellTargetComponent> targets = GetAllBurnSpellTargetsInRange();
		foreach(BurnSpellTargetComponent target in targets)
		{
			if(target == null)
			{
				continue;
			}

			if(AlreadyBurningTargets.Contains(target))
			{
				continue;
			}

			target.BurnSpellTarget.Burn(BurnSpellData, new Vector3Wrapper(this.transform.position));

			AlreadyBurningTargets.Add(target);
		}
	}

	private HashSet<BurnSpellTargetComponent> GetAllBurnSpellTargetsInRange()
	{
		HashSet<BurnSpellTargetComponent> burnSpellTargets = new HashSet<BurnSpellTargetComponent>();

		Collider[] colliders = PhysicsUtils.OverlapSphereFix (Transform.position, range, targetLayer.value);

		foreach(Collider collider in colliders)
		{
			BurnSpellTargetComponent burnSpellTarget = ObjectUtils.FindComponentUp<BurnSpellTargetComponent>(collider.transform);
			if(burnSpellTarget != null)
			{
				burnSpellTargets.Add (burnSpellTarget);
			}
		}


		return burnSpellTargets;
	}

	private void SpawnFearIntoCreatures(Vector3 position, float range)
	{
		// Comparing squared distances avoids a square root: a range of 5 admits an sqrMagnitude up
		// to 25.
		var sqrRange = range * range;
		var creatures = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters (x => {
			return x.Enabled 
				&& !x.CharacterModel.Fearless 
				&& (x.Position - position).sqrMagnitude <= sqrRange 
				&& this.fearTarget.Result (x);
			});

		foreach(var character in creatures)
		{
			var aiSenses = character.AgentAI as ISensesAI;
			if (aiSenses != null)
			{
				IVector3 vector3Wrapper = new Vector3Wrapper (position);
				var mem = aiSenses.ThreatsMemory.AddPosition (vector3Wrapper);
				mem.BaseLifetime = MathUtils.RandomDeviation (this.fearTime, this.fearDeviation);
				mem.ResetLiftime ();
			}
		}
	}
}
