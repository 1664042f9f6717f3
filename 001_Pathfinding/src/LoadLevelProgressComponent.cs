/*
 * Writes the loading progress of a LoadLevelComponent into a TextMesh, using a format string that
 * the text manager can override.
 */
using System;

using UnityEngine;

public class LoadLevelProgressComponent : MonoBehaviour {
	#region Fields

	public TextMesh textMesh;
	public LoadLevelComponent loadLevelComponent;

	/// <summary>
	/// Progress is a fraction, so under {0:P} the value 0.5 shows as 50.00 %. The exact spacing
	/// depends on culture.
	/// </summary>
	public string format = "Loading... {0:P}";

	#endregion

	#region UnityMethods

	private void Awake() {
		if (textMesh == null) {
			throw new NullReferenceException("textMesh");
		}
		if (loadLevelComponent == null) {
			throw new NullReferenceException("loadLevelComponent");
		}
		if (GameRoot.Instance.TextManager.ContainsKey(PredefinedText.LoadingProgress)) {
			format = GameRoot.Instance.TextManager.GetText(PredefinedText.LoadingProgress);
		}
	}

	private void Start() {
		// Subscribing in Start misses any value set earlier, such as a synchronous load triggered
		// in the loader's Awake.
		loadLevelComponent.Progress.ValueChanged += LoadingProgress_ValueChanged;
	}

	private void LoadingProgress_ValueChanged(object sender, ValueChangedEventArgs<float> args) {
		if (textMesh != null) {
			textMesh.text = string.Format(format, args.Value);
		}
	}

	#endregion

}
