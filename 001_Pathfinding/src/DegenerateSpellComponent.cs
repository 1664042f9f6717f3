/*
 * Weakens every degenerable target found in range at the moment of casting, spreading
 * degenerationStrength evenly over duration seconds, then destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class DegenerateSpellComponent : RangedSpellComponent
{
	public LayerMask targetLayer;
	public float degenerationStrength = 5;
	public float duration = 1;
	private float degenerateSpeed;
	private DegenerateTargetComponent[] targets;

	protected override void OnTakeAction ()
	{
		base.OnTakeAction ();

		// This is the rate per second: strength 5 over duration 1 gives 5, so each frame applies
		// dTime times 5.
		this.degenerateSpeed = this.degenerationStrength / this.duration;
		InitializeSpell (this.transform.position);
	}

	private void InitializeSpell(Vector3 position)
	{
		this.transform.position = position;
		Collider[] colliders = PhysicsUtils.OverlapSphereFix (this.transform.position, range, targetLayer.value);
		HashSet<DegenerateTargetComponent> dezintegrateTargets = new HashSet<DegenerateTargetComponent> ();
		for(int i = 0; i < colliders.Length; i++)
		{
			DegenerateTargetComponent dezintegrateTargetComponent = ObjectUtils.FindComponentUp<DegenerateTargetComponent> (colliders[i].transform);
			if(dezintegrateTargetComponent != null)
			{
				dezintegrateTargets.Add (dezintegrateTargetComponent);
			}
		}
		// Targets are fixed at cast time, so objects that enter the sphere later are not affected.
		targets = new DegenerateTargetComponent[dezintegrateTargets.Count];
		dezintegrateTargets.CopyTo (targets);
	}

	protected override void OnUpdate (float dTime)
	{
		base.OnUpdate (dTime);

		if (!IsActionTaken) 
		{
			return;
		}

		// duration doubles as the remaining time, and the frame that takes it below zero still
		// applies its share before destruction.
		this.duration -= dTime;

		for (int i = 0; i < this.targets.Length; i++) 
		{
			if (this.targets [i] != null) 
			{
				this.targets [i].DegenerateTarget.Degenerate (dTime * this.degenerateSpeed);
			}
		}

		if (this.duration < 0) {
			ObjectUtils.Destroy (this.gameObject);
		}

	}
}
