/*
 * Shows a level-selection object only after the previous level is completed. While its own level
 * is still uncompleted, it highlights the object with an extra material. Completion is read from
 * the game's level status manager on Start, and again each time that manager reports a change.
 */
using System;
using UnityEngine;

public class LevelSelectionObjectStateControllerComponent : MonoBehaviour {
	#region Fields

	public string levelName;
	public string previousLevelName;
	public Material currentLevelAdditionalMaterial;

	#endregion

	#region Properties

	private bool IsCompleted { get; set; }
	private bool IsPreviousCompleted { get; set; }
	/// <summary>
	/// This is captured once in Start, so each refresh rebuilds from the original materials and the
	/// highlight material is never appended twice.
	/// </summary>
	private Material[] BaseMaterialsArray { get; set; }

	#endregion

	#region UnityMethods

	private void Start() {
		GameRoot.Instance.LevelsStatusesManager.LevelsStatusesChanged += LevelsStatusesManager_LevelsStatusesChanged;

		if (currentLevelAdditionalMaterial == null) {
			throw new NullReferenceException("currentLevelAdditionalMaterial");
		}
		if (string.IsNullOrEmpty(levelName)) {
			throw new ArgumentException("level name cannot be null or empty!");
		}
		BaseMaterialsArray = renderer.sharedMaterials;
		UpdateVisibility();
	}

	private void OnDestroy() {
		GameRoot.Instance.LevelsStatusesManager.LevelsStatusesChanged -= LevelsStatusesManager_LevelsStatusesChanged;
	}

	#endregion

	#region MyMethods

	private void UpdateCompletionStates() {
		var levelStatus = GameRoot.Instance.LevelsStatusesManager.GetLevelStatusData(levelName);

		IsCompleted = levelStatus.IsCompleted;

		// An empty previous level name marks a level with no prerequisite, and that level is
		// always unlocked.
		if (string.IsNullOrEmpty(previousLevelName)) {
			IsPreviousCompleted = true;
			return;
		}


		var previousLevelStatus = GameRoot.Instance.LevelsStatusesManager.GetLevelStatusData(previousLevelName);
		IsPreviousCompleted = previousLevelStatus.IsCompleted;
	}

	private void UpdateVisibility() {

		UpdateCompletionStates();

		// Deactivating the object can be undone, because the status event still reaches this
		// handler while the object is inactive.
		gameObject.SetActive(IsPreviousCompleted);

		// Example: if the previous level is done and this one is not, the object gets its base
		// materials plus the highlight. If both are done, it gets only its base materials.
		if (IsPreviousCompleted && !IsCompleted) {
			renderer.sharedMaterials = ArrayTools.PushLast(BaseMaterialsArray, currentLevelAdditionalMaterial);
		} else {
			renderer.sharedMaterials = BaseMaterialsArray;
		}
	}
	#endregion

	#region EventHandling

	private void LevelsStatusesManager_LevelsStatusesChanged(object sender, EventArgs args) {
		UpdateVisibility();
	}

	#endregion
}
