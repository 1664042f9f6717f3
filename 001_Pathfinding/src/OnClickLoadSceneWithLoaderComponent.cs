/*
 * Starts loading a target level through a loading scene when this object's collider is clicked.
 */
using UnityEngine;

public class OnClickLoadSceneWithLoaderComponent : MonoBehaviour {
	#region Fields

	public string levelToLoad;

	public string loadSceneLevel = "LoadingScene";

	#endregion

	#region UnityMethods
	private void Awake() {

		// The names are checked in Awake, so a misconfigured object fails when the scene starts
		// rather than on the first click.
		if (string.IsNullOrEmpty(loadSceneLevel)) {
			throw new GameException("IsNullOrEmpty loadSceneLevel");
		}
		if (string.IsNullOrEmpty(levelToLoad)) {
			throw new GameException("IsNullOrEmpty levelToLoad");
		}
	}

	private void OnMouseDown() {
		LevelLoader.LoadLevelWithLoader(loadSceneLevel, levelToLoad);
	}

	#endregion
}
