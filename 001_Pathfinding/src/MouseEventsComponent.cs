/*
 * Forwards Unity's mouse-down callback for this object's collider as a C# event that other
 * components can subscribe to.
 */
using UnityEngine;
using System;

public class MouseEventsComponent : MonoBehaviour {
	#region Events

	public event EventHandler<MouseDownEventArgs> MouseDown;

	#endregion


	#region UnityMethods

	private void OnMouseDown() {
		if (MouseDown != null) {
			MouseDown(this, new MouseDownEventArgs());
		}
	}

	#endregion
}
