/*
 * Picks the target closest to the cast point and moves the spell onto it at start. When the action
 * is taken, it damages every target found, scaled down by distance from that closest target.
 * OnStart must run first, because it fills the target list and the reference position that
 * OnTakeAction reads.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DezintegrateSpellComponent : RangedSpellComponent
{
	public LayerMask targetLayer;
	public int maxDamage = 10;
	public int minDamage = 10;
	public float rangeFromTarget = 1;
	public AnimationCurve damageRatioByRangeRatio = AnimationCurve.Linear(0, 1, 1, 0);

	private bool CalculateDamage{ get; set; }

	private IDezintegrateSpellTarget closestDezintegrateTarget;
	private List<KeyValuePair<IDezintegrateSpellTarget, Vector3>> possibleDezintegrateTargets = new List<KeyValuePair<IDezintegrateSpellTarget, Vector3>>();

	/// <summary>
	/// Holds the squared distance of the best candidate so far. It starts at float.MaxValue so the
	/// first target always wins.
	/// </summary>
	private float closerDezintegrateTargetSqrDistance = float.MaxValue;
	private Vector3 closerDezintegrateTargetPosition = Vector3.zero;

	protected override void OnStart()
	{
		Vector3 position = this.transform.position;
		Collider[] colliders = PhysicsUtils.OverlapSphereFix (this.transform.position, range, targetLayer.value);
		for(int i = 0; i < colliders.Length; i++)
		{
			Transform colliderTransform = colliders[i].transform;

			DezintegrateSpellTargetComponent dezintegrateSpellTargetComponent = ObjectUtils.FindComponentUp<DezintegrateSpellTargetComponent> (colliderTransform);
			if(dezintegrateSpellTargetComponent == null || dezintegrateSpellTargetComponent.DezintegrateTarget == null)
			{
				continue;
			}


			IDezintegrateSpellTarget dezintegrateTarget = dezintegrateSpellTargetComponent.DezintegrateTarget;

			// One target may own several colliders, so only the first collider found is kept,
			// along with its position.
			if(possibleDezintegrateTargets.Exists(x => x.Key == dezintegrateTarget))
			{
				continue;
			}

			Vector3 targetPosition = colliderTransform.position;
			possibleDezintegrateTargets.Add(new KeyValuePair<IDezintegrateSpellTarget, Vector3>(dezintegrateTarget, targetPosition));

			float distance = (targetPosition - position).sqrMagnitude;
			if(closerDezintegrateTargetSqrDistance > distance)
			{
				closestDezintegrateTarget = dezintegrateTarget;
				closerDezintegrateTargetSqrDistance = distance;
				closerDezintegrateTargetPosition = targetPosition;
				CalculateDamage = true;
			}
		
		}

		if(closestDezintegrateTarget != null)
		{
			// The spell is moved before base.OnStart runs. With no target, it stays at the cast
			// point.
			Transform.position = closerDezintegrateTargetPosition;
		}

		base.OnStart ();
	}

	protected override void OnTakeAction ()
	{
		base.OnTakeAction ();

		if (CalculateDamage) 
		{
			foreach(var possibleDezintegrateTarget in possibleDezintegrateTargets)
			{	
				if(possibleDezintegrateTarget.Key != null)
				{
					var rand = UnityEngine.Random.Range(minDamage, maxDamage);
					var distance = (possibleDezintegrateTarget.Value - closerDezintegrateTargetPosition).magnitude;
					// With the default linear curve and rangeFromTarget 1, a target 0.5 units from
					// the closest one gets ratio 0.5, so a roll of 10 deals 5. The closest target
					// itself takes the full roll.
					var damageRatio = damageRatioByRangeRatio.Evaluate(distance / rangeFromTarget);
					possibleDezintegrateTarget.Key.Dezintegrate((int)(rand * damageRatio));
				}
			}
		}

		ObjectUtils.Destroy (this.gameObject);
	}
}
