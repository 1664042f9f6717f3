/*
 * Drives each non-kinematic rigidbody inside a trigger to move at the velocity the vector field
 * gives at its position. In the editor, it also draws lines that follow the field as gizmos.
 */
using UnityEngine;

public class MoveBodyInVectorFieldComponent : MonoBehaviour {
	#region Methods

	private void Start() {
		if (triggerComponent == null) {
			throw new System.NullReferenceException("triggerComponent");
		}

		if (vectorField == null) {
			throw new System.NullReferenceException("vectorField");
		}
	}

	private void FixedUpdate() {
		var collidersInside = triggerComponent.GetCollidersInside();

		for (int i = 0; i < collidersInside.Length; i++) {
			var c = collidersInside[i];

			var rb = c.rigidbody;

			if (rb != null && !rb.isKinematic) {
				var fieldVec = vectorField.GetVectorAtPoint(rb.position);
				var crtVelocity = rb.velocity;

				// Adding the difference as a velocity change sets the velocity to the field value
				// in one step. For example, a current velocity of (1, 0, 0) and a field of (0, 2,
				// 0) add (-1, 2, 0).
				rb.AddForce((fieldVec - crtVelocity), ForceMode.VelocityChange);
			}
		}
	}

	private void OnDrawGizmos() {
		if (triggerComponent == null) {
			return;
		}
		if (vectorField == null) {
			return;
		}

		Bounds areaBounds = triggerComponent.GetBounds();
		float fieldCursorStep = 0.1f;
		int cursors = 3;
		int maxPointsDrawn = 700;

		// A fixed seed makes the starting points repeat on every redraw, so the drawn lines do not
		// flicker.
		UnityEngine.Random.seed = 5555;
		for (int i = 0; i < cursors; i++) {
			// Starting points lie between the bounds minimum and the minimum plus the extents on
			// each axis, which is the lower half of the box.
			var cursorPos = new Vector3(areaBounds.min.x + UnityEngine.Random.value * areaBounds.extents.x, areaBounds.min.y + UnityEngine.Random.value * areaBounds.extents.y, areaBounds.min.z + UnityEngine.Random.value * areaBounds.extents.z);
			var curField = vectorField.GetVectorAtPoint(cursorPos);

			// A zero field at a starting point ends all remaining cursors, not only this one.
			if (curField == Vector3.zero) {
				break;
			}
			var pointsToDraw = new System.Collections.Generic.List<Vector3>(maxPointsDrawn + 1);

			// Each cursor moves by 0.1 times the field vector and stops at a zero field or after
			// 701 points.
			while (curField != Vector3.zero && pointsToDraw.Count < maxPointsDrawn + 1) {
				curField = vectorField.GetVectorAtPoint(cursorPos);

				pointsToDraw.Add(cursorPos);

				cursorPos += curField * fieldCursorStep;
			}

			Gizmos.color = Color.magenta;
			GizmosUtils.DrawPolyline(pointsToDraw.ToArray());
		}
	}
	#endregion

	#region Fields

	public TriggerEventsComponent triggerComponent;
	public IVectorFieldComponent vectorField;
	#endregion
}
