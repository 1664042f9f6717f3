/*
 * On destruction adds gemsChangeCount gems when it is positive and otherwise subtracts its
 * magnitude; a count of zero still calls Sub(0).
 */
using UnityEngine;

public class ChangeGemsOnDestroyComponent : MonoBehaviour
{
	public int gemsChangeCount;

	private void OnDestroy()
	{
		if (gemsChangeCount > 0)
		{
			GameRoot.Instance.ResourcesManager.GemsStorageManager.Add(gemsChangeCount);
		}
		else
		{
			GameRoot.Instance.ResourcesManager.GemsStorageManager.Sub(-gemsChangeCount);
		}
	}
}
