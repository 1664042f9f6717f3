/*
 * At start, writes the configured version string into a text mesh. When none is assigned, it uses
 * the one on this object.
 */
using UnityEngine;

public class SetTextMeshWithVersionNumberComponent : MonoBehaviour {

	public TextMesh textMesh;

	void Start() {
		if(this.textMesh == null) {
			this.textMesh = this.GetComponent<TextMesh>();
		}
		if(this.textMesh == null) {
			throw new System.NullReferenceException("textMesh");
		}
		this.textMesh.text = GameRoot.Instance.Config.Version; 
	}
}
