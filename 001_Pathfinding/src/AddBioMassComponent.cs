/*
 * Adds the inspector-set bioMass amount to bio-mass storage once, at Start.
 */
using UnityEngine;

public class AddBioMassComponent : MonoBehaviour {
    public int bioMass;

	// Use this for initialization
	void Start () {
        GameRoot.Instance.ResourcesManager.BioMassStorageManager.Add(this.bioMass);
	
	}
}
