/*
 * Lets any caller set the attack target that the base component otherwise allows only subclasses
 * to set.
 */
using UnityEngine;

public class AttackTargetComponent : IAttackTargetComponent {
	#region Methods

	public void SetAttackTarget(IAttackTarget attackTarget) {
		AttackTarget = attackTarget;
	}

	#endregion
}
