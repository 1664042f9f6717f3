/*
 * Spawns the prefab at the spell's position plus a world-space offset, keeping the spell's
 * rotation, then destroys the spell object.
 */
using UnityEngine;

public class GenerateObjectRangedSpellComponent : RangedSpellComponent 
{
	public GameObject prefab;
	public Vector3 relativePosition;

	protected override void OnTakeAction ()
	{
		base.OnTakeAction ();

		Instantiate (prefab, transform.position + relativePosition, transform.rotation);
		ObjectUtils.Destroy (gameObject);
	}
}
