/*
 * Serializable settings for a web skill: an enabled flag, the web prefab, and delay, range and
 * angle values.
 */
using UnityEngine;

[System.Serializable]
public class WebSkillData
{
	// Parameters
	public bool enabled;
	public GameObject webPrefab;

	public float delay = 5.0F;
	public float range = 5.0F;
	public float angle = 5.0F;

	/// <summary>
	/// Throws when the skill is enabled without a web prefab.
	/// </summary>
	private void CheckDataValidity()
	{
		if (this.enabled && this.webPrefab == null) {
			throw new GameException("webPrefab cannot be null when web skill enabled.");
		}
	}
}
