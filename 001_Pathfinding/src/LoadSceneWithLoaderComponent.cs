/*
 * Sends the game through a loading scene to a target level, triggered at Awake or Start as
 * configured.
 */
using UnityEngine;

public class LoadSceneWithLoaderComponent : MonoBehaviour {
	#region Fields

	public string levelToLoad;
	public SceneLoadMethod sceneLoadMethod;

	public string loadSceneLevel = "LoadingScene";

	#endregion

	#region UnityMethods
	private void Awake() {
		if (sceneLoadMethod == SceneLoadMethod.Awake) {
			LoadScene();
		}
	}

	private void Start() {
		if (sceneLoadMethod == SceneLoadMethod.Start) {
			LoadScene();
		}
	}

	/// <summary>
	/// Both names are checked only when loading runs. SceneLoadMethod values other than Awake and
	/// Start never trigger a load here.
	/// </summary>
	private void LoadScene() {
		if (string.IsNullOrEmpty(loadSceneLevel)) {
			throw new GameException("IsNullOrEmpty loadSceneLevel");
		}
		if (string.IsNullOrEmpty(levelToLoad)) {
			throw new GameException("IsNullOrEmpty levelToLoad");
		}

		LevelLoader.LoadLevelWithLoader(loadSceneLevel, levelToLoad);
	}

	#endregion
}
