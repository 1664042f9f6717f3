/*
 * On destruction applies signed gem and bio mass deltas. Positive values are added, negative
 * values are passed as positive amounts to the subtracting calls, and zero skips that resource.
 * Bio mass is reduced through GetSubtracted, while gems use Sub.
 */
using UnityEngine;

public class ChangeResourcesOnDestroyComponent : MonoBehaviour
{
	public int gemsChangeCount;
	public int bioMassChangeCount;

	private void OnDestroy()
	{
		if (gemsChangeCount > 0)
		{
			GameRoot.Instance.ResourcesManager.GemsStorageManager.Add(gemsChangeCount);
		}
		else if (gemsChangeCount < 0)
		{
			GameRoot.Instance.ResourcesManager.GemsStorageManager.Sub(-gemsChangeCount);
		}

		if (bioMassChangeCount > 0)
		{
			GameRoot.Instance.ResourcesManager.BioMassStorageManager.Add(bioMassChangeCount);
		}
		else if (bioMassChangeCount < 0)
		{
			GameRoot.Instance.ResourcesManager.BioMassStorageManager.GetSubtracted(-bioMassChangeCount);
		}
	}
}
