/*
 * Adds the gem count from GemsSummon technology data, truncated to an integer, to gem storage and
 * immediately destroys the spell object.
 */
using UnityEngine;

public class GemsSummonSpellComponent : BaseSpellComponent
{
	protected override void OnTakeAction ()
	{
		base.OnTakeAction ();
		TechnologyData technology =	GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.GemsSummon);
		GameRoot.Instance.ResourcesManager.GemsStorageManager.Add((int)technology.values[0]);
		ObjectUtils.Destroy(gameObject);
	}
}
