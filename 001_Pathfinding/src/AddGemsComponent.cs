/*
 * Adds the inspector-set gemsCount to gem storage once, at Start.
 */
using UnityEngine;

public class AddGemsComponent : MonoBehaviour
{
    public int gemsCount;

	// Use this for initialization
	void Start ()
    {
        GameRoot.Instance.ResourcesManager.GemsStorageManager.Add(this.gemsCount);
	}
}
