/*
 * When the inherited delay runs out, builds a standalone BlastComponent at this spell's position
 * and rotation. It copies the explosion settings and the inherited range onto that component,
 * turns autoDestroy on, and then removes the spell object.
 */
using UnityEngine;

public class BlastSpellComponent : RangedSpellComponent
{
	public	float						upwardModifier		= 2.0f;
	public	float						explosionForce		= 10.0f;
	public	int							explosionMaxDamage	= 10;
	public	int							explosionMinDamage	= 0;
	public	AnimationCurve		forceRatioFromMass	= AnimationCurve.Linear(0f, 1f, 1f, 1f);
	public	LayerMask					targetLayer;



	protected override void OnTakeAction()
	{
		base.OnTakeAction();
	
		Vector3			explosionPosition	= transform.position;
		GameObject		blastGameObject		= new GameObject();

		blastGameObject.transform.position	= transform.position;
		blastGameObject.transform.rotation	= transform.rotation;

		BlastComponent	blastComponent		= blastGameObject.AddComponent<BlastComponent>();

		blastComponent.explosionMaxDamage	= explosionMaxDamage;
		blastComponent.explosionMinDamage	= explosionMinDamage;
		blastComponent.explosionForce		= explosionForce;
		blastComponent.range				= range;
		blastComponent.upwardModifier		= upwardModifier;
		blastComponent.forceRatioFromMass	= forceRatioFromMass;
		blastComponent.targetLayer			= targetLayer;
		blastComponent.autoDestroy			= true;
		
		// The blast sits on its own unparented GameObject, so destroying the spell here leaves the
		// explosion in place.
		ObjectUtils.Destroy(gameObject);
	}
}
