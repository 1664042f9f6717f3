/*
 * Loads a named scene at Awake or Start. The load can be synchronous or asynchronous, and it can
 * add to the current scene or replace it. Load progress and completion are published as observable
 * values. Synchronous loads report 1 and completion at once; asynchronous loads are polled in
 * Update until done.
 */
using System;
using UnityEngine;

public class LoadLevelComponent : MonoBehaviour {
	#region Fields
	public SceneLoadMethod sceneLoadMethod;
	public string levelName;
	public bool additiveLoad;

	public bool asyncLoad;
	private ValueObject<float> progress;
	private ValueObject<bool> isCompleted;
	#endregion
	#region Properties

	public SceneLoadMethod SceneLoadMethod { get { return sceneLoadMethod; } }
	private AsyncOperation AsyncLevelLoading { get; set; }
	public IValueObject<float> Progress { get { return progress; } }
	public IValueObject<bool> IsCompleted { get { return isCompleted; } }

	#endregion

	#region UnityMethods
	private void Awake() {
		// Both values are created in Awake, before any Start runs, so other components can
		// subscribe in their own Start. This component writes them only through SetByPassReadOnly.
		progress = new ValueObject<float>(this, true);
		isCompleted = new ValueObject<bool>(this, true);

		if (SceneLoadMethod == SceneLoadMethod.Awake) {
			LoadScene();
		}
	}

	private void Start() {
		if (SceneLoadMethod == SceneLoadMethod.Start) {
			LoadScene();
		}
	}

	private void LoadScene() {
		if (string.IsNullOrEmpty(levelName)) {
			throw new GameException("Level name must be not null or empty!");
		}

		if (asyncLoad) {
			if (additiveLoad) {
				AsyncLevelLoading = Application.LoadLevelAdditiveAsync(levelName);
			} else {
				AsyncLevelLoading = Application.LoadLevelAsync(levelName);
			}
		} else {
			if (additiveLoad) {
				Application.LoadLevelAdditive(levelName);
			} else {
				Application.LoadLevel(levelName);
			}
		}

		// Only the async branches set AsyncLevelLoading. A synchronous load therefore lands in the
		// else branch with progress 1 and completed set to true.
		if (AsyncLevelLoading != null) {
			AsyncLevelLoading.allowSceneActivation = true;
		} else {
			progress.SetByPassReadOnly(1);
			isCompleted.SetByPassReadOnly(true);
		}
	}

	private void Update() {
		// Polling stops once completion is recorded, and it never starts for a synchronous load.
		if (AsyncLevelLoading == null || isCompleted.Value) {
			return;
		}

		progress.SetByPassReadOnly(AsyncLevelLoading.progress);
		isCompleted.SetByPassReadOnly(AsyncLevelLoading.isDone);
	}

	private void OnDestroy() {
		// This records the last known state if the object is destroyed mid-load, for example by a
		// non-additive scene replacing it.
		if (AsyncLevelLoading != null && !isCompleted.Value) {
			progress.SetByPassReadOnly(AsyncLevelLoading.progress);
			isCompleted.SetByPassReadOnly(AsyncLevelLoading.isDone);
		}
	}
	#endregion
}
