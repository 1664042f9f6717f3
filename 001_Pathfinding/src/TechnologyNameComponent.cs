/*
 * Inspector-set technology name stored on a game object for other code to read.
 */
using UnityEngine;

public class TechnologyNameComponent : MonoBehaviour {
	public TechnologyName technologyName;
}
