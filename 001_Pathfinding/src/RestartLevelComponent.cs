using UnityEngine;

public class RestartLevelComponent : MonoBehaviour {

	/// <summary>
	/// Restarts the level as soon as this component loads.
	/// </summary>
	void Awake() {
		GameRoot.Instance.RestartLevel();	
	}
}
