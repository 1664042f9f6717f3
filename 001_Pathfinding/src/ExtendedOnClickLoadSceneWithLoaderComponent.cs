/*
 * On a click, asks a yes/no question through the dialog box manager. For the chosen answer, it
 * marks the listed level statuses as completed and loads the matching level through the loading
 * scene.
 */
using UnityEngine;

public class ExtendedOnClickLoadSceneWithLoaderComponent : MonoBehaviour
{
	public string levelToLoadOnYes;
	public string levelToLoadOnNo;
	public string[] onNoAddToCompleted;
	public string[] onYesAddToCompleted;
	public string questionText = "--Question ?--";
	public string questionKey = string.Empty;
	public string loadSceneLevel = "LoadingScene";

	private void Awake ()
	{
		// loadSceneLevel is required, but the level name for either answer may be empty.
		if (string.IsNullOrEmpty(loadSceneLevel)) {
			throw new GameException ("IsNullOrEmpty loadSceneLevel");
		}
	}
	
	private void Start ()
	{
		if (!string.IsNullOrEmpty (questionKey)) {
			// A question key replaces questionText with the localized text.
			questionText = GameRoot.Instance.TextManager.GetText (questionKey);
		}
	}
	
	private void OnMouseDown ()
	{
		GameRoot.Instance.DialogBoxManager.Show (questionText, DialogBoxButtons.Yes | DialogBoxButtons.No, DialogBox_Result);
	}

	private void DialogBox_Result (DialogBoxButtons button)
	{
		string level = string.Empty;
		switch (button) {
		case DialogBoxButtons.Yes:
			// An empty level name for the chosen answer means the dialog closes without marking or
			// loading anything.
			if (!string.IsNullOrEmpty (levelToLoadOnYes)) {
				foreach (var onCompleted in onYesAddToCompleted) { 
					GameRoot.Instance.LevelsStatusesManager.SetLevelStatusData (onCompleted, true);
				}
				level = levelToLoadOnYes;
			}
			break;
		case DialogBoxButtons.No:
			if (!string.IsNullOrEmpty (levelToLoadOnNo)) {
				foreach (var onCompleted in onNoAddToCompleted) { 
					GameRoot.Instance.LevelsStatusesManager.SetLevelStatusData (onCompleted, true);
				}
				level = levelToLoadOnNo;
			}
			break;
		}
		if (!string.IsNullOrEmpty (level)) {
			LevelLoader.LoadLevelWithLoader (loadSceneLevel, level);
		}
	}
}
