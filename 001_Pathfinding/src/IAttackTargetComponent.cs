/*
 * Base component that exposes an attack target, which only this class and its subclasses can set.
 */
using UnityEngine;

public class IAttackTargetComponent : MonoBehaviour {
	public IAttackTarget AttackTarget { get; protected set; }
}
