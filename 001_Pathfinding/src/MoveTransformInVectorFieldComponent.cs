/*
 * Moves a transform on each physics step along a vector field. Where the field is zero, it falls
 * back to moving at a fixed speed toward a target. The velocity is smoothed between steps.
 */
using UnityEngine;

public class MoveTransformInVectorFieldComponent : MonoBehaviour {
	#region Fields

	public Transform fallbackTarget;
	public IVectorFieldComponent vectorField;

	Vector3 vel;
	public float fallbackSpeed = 2f;
	public float smoothingCoef = 1f;
	#endregion
	#region Properties

	private Vector3 LastVector { get; set; }

	#endregion

	#region Methods

	private void Start() {
		// Movement begins forward at the fallback speed, so the smoothing starts from a nonzero
		// velocity.
		LastVector = transform.forward * fallbackSpeed;
	}

	private void FixedUpdate() {
		var crtPosition = transform.position;

		Vector3 targetVector = fallbackTarget != null ? (fallbackTarget.position - crtPosition).normalized * fallbackSpeed : Vector3.zero;

		if (vectorField != null) {
			var tempTargetVector = vectorField.GetVectorAtPoint(crtPosition);

			// A zero field sample counts as being outside the field and keeps the fallback. With
			// no fallback target, the fallback is zero velocity.
			if (tempTargetVector != Vector3.zero) {
				targetVector = tempTargetVector;
			}
		}

		LastVector = Vector3.SmoothDamp(LastVector, targetVector, ref vel, 1, float.MaxValue, Time.fixedDeltaTime * smoothingCoef);
		transform.position += LastVector * Time.deltaTime;
	}
	#endregion
}
