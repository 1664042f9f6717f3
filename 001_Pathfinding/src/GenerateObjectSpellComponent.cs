/*
 * Spawns the prefab once at the spell position plus relativePosition, added along world axes, then
 * destroys the spell object.
 */
using UnityEngine;

public class GenerateObjectSpellComponent : BaseSpellComponent 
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
