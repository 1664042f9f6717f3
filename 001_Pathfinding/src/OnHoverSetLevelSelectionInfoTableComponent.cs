/*
 * While the pointer is over this object's collider, shows this object's text and image in the
 * level selection info table, and clears both on exit.
 */
using UnityEngine;

public class OnHoverSetLevelSelectionInfoTableComponent : MonoBehaviour {

	public LevelSelectionInfoTableComponent levelSelectionInfoTable;
	public Material imageMaterial;
	public string text;
	public string textKey;

	void Awake() {
		if(levelSelectionInfoTable == null) {
			throw new System.NullReferenceException("levelSelectionInfoTable");
		}
	}

	void Start() {
		// A non-empty textKey replaces the text field with the text manager's string for that key.
		if(!string.IsNullOrEmpty(this.textKey)) {
			this.text = GameRoot.Instance.TextManager.GetText(this.textKey);
		}
	}

	void OnMouseEnter() {
		levelSelectionInfoTable.SetLevelInfo(this.text, this.imageMaterial);
	}

	void OnMouseExit() {
		levelSelectionInfoTable.SetLevelInfo(null, null);
	}
}
