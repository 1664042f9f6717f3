/*
 * Destroys, once, whatever destroyable object owns each collider inside the spell's sphere on the
 * target layer, then removes the spell object itself.
 */
using UnityEngine;

public class DestroyObjectsSpellComponent : RangedSpellComponent
{
	public LayerMask targetLayer;

	protected override void OnTakeAction ()
	{
		base.OnTakeAction ();

		Collider[] colliders = PhysicsUtils.OverlapSphereFix (this.transform.position, range, targetLayer.value);
		for (int i = 0; i < colliders.Length; i++)
		{
			ObjectUtils.DestroyFindDestroyableUp (colliders[i].gameObject);
		}

		ObjectUtils.Destroy (this.gameObject);
	}
}
