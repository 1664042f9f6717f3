/*
 * Triggers the model's action on mouse down, subject to the base class checks.
 */
using UnityEngine;

public class SimpleActionButtonControlComponent : BaseGUIModelBasedControlComponent {

	private void OnMouseDown() {
		DoAction();
	}
}
