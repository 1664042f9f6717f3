/*
 * Defines a vortex-shaped vector field inside a vertical local column from y = 0 to `height`, and
 * zero everywhere else. The column's radius at each height comes from a curve. Inside the column,
 * each point gets three parts: a swirl perpendicular to its horizontal offset, an upward lift, and
 * a pull toward the axis. Each part is scaled by baseValue times a height curve and a radius
 * curve, both evaluated on ratios from 0 to 1. The result is returned in world space. Gizmos
 * sample the field in the editor.
 */
using UnityEngine;

public class VortexVectorFieldComponent : IVectorFieldComponent {
	
	public float height = 5.0f;
	public float baseRadius = 5.0f;
	public AnimationCurve radiusRatioByHeightRatio = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);
	public float baseValue = 1.0f;
	public AnimationCurve horizontalValueCoefByRadiusRatio = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);
	public AnimationCurve horizontalValueCoefByHeightRatio = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);
	public AnimationCurve verticalValueCoefByRadiusRatio = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);
	public AnimationCurve verticalValueCoefByHeightRatio = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);
	public AnimationCurve insideValueCoefByRadiusRatio = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);
	public AnimationCurve insideValueCoefByHeightRatio = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);
	private Transform Transform { get; set; }
	
	private void Awake() {
		Transform = transform;
	}
	
	public override Vector3 GetVectorAtPoint(Vector3 point) {
		// The editor can call this without Awake having run, so the transform is fetched lazily
		// here.
		if(Transform == null) {
			Transform = transform;
		}
		
		Vector3 localPoint = Transform.InverseTransformPoint(point);
		
		if(localPoint.y > height || localPoint.y < 0.0f) {
			return Vector3.zero;
		}
		
		float heightRatio = localPoint.y / height;
		float radius = baseRadius * radiusRatioByHeightRatio.Evaluate(heightRatio);
		
		float distance = Mathf.Sqrt(localPoint.x*localPoint.x + localPoint.z*localPoint.z);
		if(distance > radius) {
			return Vector3.zero;
		}
		// With the default flat curves, the local point (3, 2.5, 0) in a column of height 5 and
		// radius 5 has a height ratio of 0.5 and a radius ratio of 0.6.
		float radiusRatio = distance / radius;
		
		float horizontalValue = baseValue * horizontalValueCoefByHeightRatio.Evaluate(heightRatio) * horizontalValueCoefByRadiusRatio.Evaluate(radiusRatio);
		float verticalValue = baseValue * verticalValueCoefByHeightRatio.Evaluate(heightRatio) * verticalValueCoefByRadiusRatio.Evaluate(radiusRatio);
		float insideValue = baseValue * insideValueCoefByHeightRatio.Evaluate(heightRatio) * insideValueCoefByRadiusRatio.Evaluate(radiusRatio);
		
		
		Vector3 horizontalVector = localPoint;
		horizontalVector.y = 0.0f;
		
		// The cross product with up gives the tangent to the horizontal circle. On the axis, the
		// zero offset normalizes to zero, so only the vertical part remains there.
		Vector3 horizontalDirection = Vector3.Cross(Vector3.up, horizontalVector).normalized * horizontalValue;
		Vector3 verticalDirection = Vector3.up * verticalValue;
		Vector3 insideDirection = (-horizontalVector.normalized) * insideValue;
		// In the example above: swirl (0,0,-1) + lift (0,1,0) + pull (-1,0,0) = (-1,1,-1).
		Vector3 totalDirection = horizontalDirection + verticalDirection + insideDirection;
		// TransformDirection applies rotation only, so the object's scale does not change the
		// field's strength.
		return Transform.TransformDirection(totalDirection);
	}
	
	private void OnDrawGizmos() {
		if(Transform == null) {
			Transform = transform;
		}
		
		float particlesCount = 1000.0f;
		
		// A fixed seed draws the same 1000 sample points on every repaint, so the gizmo does not
		// flicker.
		Random.seed = 0;
		for(int i = 0; i < particlesCount; ++i) {
			float heightRatio = Random.value;
			float height = heightRatio * this.height;
			
			float radius = baseRadius * radiusRatioByHeightRatio.Evaluate(heightRatio);
			// Samples are uniform in height and in the disc at each height, so they fill the
			// vortex's actual shape.
			Vector2 particlePointOffset = Random.insideUnitCircle * radius;
			
			Vector3 localParticlePoint = Vector3.zero;
			localParticlePoint.x += particlePointOffset.x;
			localParticlePoint.z += particlePointOffset.y;
			localParticlePoint.y += height;
			
			Vector3 particlePoint = Transform.TransformPoint(localParticlePoint);
			Vector3 vector = GetVectorAtPoint(particlePoint);
			
			Gizmos.color = Color.yellow;		
			// Yellow lines show each sampled vector, and the short red ticks mark where each
			// sample sits.
			Gizmos.DrawLine(particlePoint, particlePoint + vector);
			
			Gizmos.color = Color.red;
			Gizmos.DrawLine(particlePoint, particlePoint + Vector3.up * 0.1f);
		}
	}
}
