/*
 * Keeps a camera position inside a sphere of the given radius around this transform, or outside it
 * when outside is true. The base class calls these On... overrides. Trimming moves a stepped
 * position back to where its path meets the sphere, and the proper-position check projects it
 * radially onto the surface. Top and bottom queries return the surface height above or below a
 * point's XZ location, or an infinity when that vertical line is not limited.
 */
using UnityEngine;

public class SphereCameraBoundsComponent : ICameraBoundsComponent {

	public bool outside =false;
	public float radius;
	
	// 是否在球体外部
	// Whether the camera is outside the sphere
	public override bool Outside {
		get { return outside; }
		protected set { outside = value; }
	} 
	
	/// <summary>
	/// Compared with a squared horizontal distance, so the miss test needs no square root.
	/// </summary>
	private float SqrRadius {
		get { return radius * radius; }
	}

	protected override Vector3 OnGetTrimmedPosition(Vector3 oldPosition, Vector3 shift, out bool positionTrimmed) {
		Vector3 origin = Transform.position;
		Vector3 newPosition = oldPosition + shift;
		
		positionTrimmed = false;
		
		// If no intersection is found, the untrimmed position is returned even though
		// positionTrimmed is set.
		if (!IsInBounds(newPosition)) {
			positionTrimmed = true;
			Vector3 hitPoint;
			//求线段与球的交点
			if (MathUtils.ClosestVectorSphereIntersection(origin, radius, oldPosition, shift, out hitPoint)) {
				newPosition = hitPoint;
			}
		}


		return newPosition;
	}
	
	protected override Vector3 OnGetProperPosition(Vector3 oldPosition, Vector3 shift, out bool positionModified) {
		Vector3 origin = Transform.position;
		Vector3 newPosition = oldPosition + shift;
		
		positionModified = false;
		
		// Out-of-bounds points are pushed along the ray from the centre onto the surface. Example:
		// centre at the origin, radius 5, point (10,0,0) gives (5,0,0).
		if (!IsInBounds(newPosition)) {
			positionModified = true;
			if (!Outside) {
				newPosition = origin + (newPosition - origin).normalized * (radius);
			}
			else {
				newPosition = origin + (newPosition - origin).normalized * (radius);
			}
		}
		return newPosition;
	}
	
	protected override Vector3 OnGetTopAtPoint(Vector3 position) {
		Vector3 origin = Transform.position;
		Vector3 offset = position - origin;
		// Squared distance from the sphere's vertical axis, ignoring height.
		float sqrSpan = offset.x * offset.x + offset.z * offset.z;

		if (Outside) {
			if (sqrSpan > SqrRadius) {
				position.y = float.PositiveInfinity;
			}
			else {
				// 计算相机到球面的距离
				// Get the distance from camera to spherical surface
				float span = Mathf.Sqrt(SqrRadius - sqrSpan);
				// Outside mode limits the top only for points below the sphere. Example: radius 5,
				// point directly under the centre at offset.y -8: span 5, 8 > 5, so the top is
				// origin.y - 5.
				if (-offset.y > span) {
					position.y = origin.y - span;
				}
				else {
					position.y = float.PositiveInfinity;
				}
			}
		}
		else {
			// Inside mode caps at the upper surface; beyond the sphere's horizontal reach there is
			// no cap, so +infinity is returned.
			if (sqrSpan <= SqrRadius) {
				// 计算相机到球面的距离
				// Get the distance from camera to spherical surface
				float span = Mathf.Sqrt(SqrRadius - sqrSpan);
				position.y = origin.y + span;
			}
			else {
				position.y = float.PositiveInfinity;
			}
		}
		return position;
	}

	protected override Vector3 OnGetBottomAtPoint(Vector3 position) {
		Vector3 origin = Transform.position;
		Vector3 offset = position - origin;
		float sqrSpan = offset.x * offset.x + offset.z * offset.z;

		if (Outside) {
			if (sqrSpan > SqrRadius) {
				position.y = float.NegativeInfinity;
			}
			else {
				// 计算相机到球面的距离
				// Get the distance from camera to spherical surface
				float span = Mathf.Sqrt(SqrRadius - sqrSpan);
				// Mirror of the top query: outside mode limits the bottom only for points above
				// the sphere.
				if (offset.y > span) {
					position.y = origin.y + span;
				}
				else {
					position.y = float.NegativeInfinity;
				}
			}
		}
		else {
			if (sqrSpan <= SqrRadius) {
				// 计算相机到球面的距离
				// Get the distance from camera to spherical surface
				float span = Mathf.Sqrt(SqrRadius - sqrSpan);
				position.y = origin.y - span;
			}
			else {
				position.y = float.NegativeInfinity;
			}
		}
		return position;
	}
	
	/// <summary>
	/// A point exactly on the surface counts as in bounds in inside mode and out of bounds in
	/// outside mode.
	/// </summary>
	protected override bool OnIsInBounds(Vector3 position) {
		Vector3 origin = Transform.position;
		float length = (origin - position).magnitude;
		if (!Outside) {
			return length <= radius;
		}
		else {
			return length > radius;
		}
	}

    private void OnDrawGizmosSelected() {
        // Magenta marks outside mode, red inside mode.
        Gizmos.color = outside ? Color.magenta : Color.red;
        Gizmos.DrawWireSphere(transform.position, radius);
    }
}
