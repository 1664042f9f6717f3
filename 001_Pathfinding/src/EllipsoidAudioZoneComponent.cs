/*
 * Defines an ellipsoidal audio zone measured in the object's local space, so the transform's
 * rotation and scale shape it. Influence is 1 inside an inner core, falls linearly with the
 * squared normalized distance to 0 at the surface, and is 0 outside. OnAwake caches the transform
 * and registers this object as the zone returned through AudioZone. When the object is selected in
 * the editor, it draws the inner and outer ellipsoids, each as three axis-plane outlines.
 */
using UnityEngine;

public class EllipsoidAudioZoneComponent : IAudioZoneComponent, IAudioZone
{
	private const int HALF_ELLIPSE_SEGMENTS = 30;

	public Vector3 radius;
	public float perfectInfluenceRadiusRatio;

	private Transform Transform
	{
		get;
		set;
	}

	protected override void OnAwake()
	{
		base.OnAwake();
		Transform = transform;
		AudioZone = this;
	}

	public float GetInfluence(Vector3 position)
	{
		// Converts to local space so the radius components follow the object's axes and scale.
		Vector3 position2 = Transform.InverseTransformPoint(position);
		float x = position2.x;
		float y = position2.y;
		float z = position2.z;
		float x2 = radius.x;
		float y2 = radius.y;
		float z2 = radius.z;
		// Squared normalized distance: 0 at the center and 1 on the surface. For example, radius
		// (2,2,2) and local point (1,0,0) give 0.25.
		float num = x * x / (x2 * x2) + y * y / (y2 * y2) + z * z / (z2 * z2);
		if (num > 1f)
		{
			return 0f;
		}
		// The ratio is compared against the squared value num, not against a distance.
		if (perfectInfluenceRadiusRatio > num)
		{
			return 1f;
		}
		// Linear ramp between the core and the surface. For example, ratio 0.2 and num 0.6 give
		// (1-0.6)/(1-0.2) = 0.5.
		return (1f - num) / (1f - perfectInfluenceRadiusRatio);
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.white;
		DrawGizmoEllipse(radius * perfectInfluenceRadiusRatio, 30);
		DrawGizmoEllipse(radius, 30);
	}

	private void DrawGizmoEllipse(Vector3 radius, int halfEllipseSegments)
	{
		Transform transform = base.transform;
		// A flat ellipse is skipped, which keeps the plane builders from dividing by a zero
		// radius.
		if (radius.x == 0f || radius.y == 0f || radius.z == 0f)
		{
			return;
		}
		Vector3[] ellipsePlainXY = GetEllipsePlainXY(radius, halfEllipseSegments);
		for (int i = 0; i < ellipsePlainXY.Length - 1; i++)
		{
			Gizmos.DrawLine(transform.TransformPoint(ellipsePlainXY[i]), transform.TransformPoint(ellipsePlainXY[i + 1]));
		}
		Vector3[] ellipsePlainXZ = GetEllipsePlainXZ(radius, halfEllipseSegments);
		for (int j = 0; j < ellipsePlainXZ.Length - 1; j++)
		{
			Gizmos.DrawLine(transform.TransformPoint(ellipsePlainXZ[j]), transform.TransformPoint(ellipsePlainXZ[j + 1]));
		}
		Vector3[] ellipsePlainYZ = GetEllipsePlainYZ(radius, halfEllipseSegments);
		for (int k = 0; k < ellipsePlainYZ.Length - 1; k++)
		{
			Gizmos.DrawLine(transform.TransformPoint(ellipsePlainYZ[k]), transform.TransformPoint(ellipsePlainYZ[k + 1]));
		}
	}

	/// <summary>
	/// Builds a closed outline. The first half walks x from -radius.x to +radius.x on the
	/// positive-y arc, and the second half stores the mirrored points in reverse order so
	/// consecutive points go around the ellipse. With 30 half segments, i/29 runs from 0 to 1 over
	/// 60 points, and the first and last points coincide.
	/// </summary>
	private Vector3[] GetEllipsePlainXY(Vector3 radius, int halfVerticesCount)
	{
		Vector3[] array = new Vector3[halfVerticesCount * 2];
		for (int i = 0; i < halfVerticesCount; i++)
		{
			float num = (float)i / (float)(halfVerticesCount - 1);
			float num2 = 2f * radius.x * num - radius.x;
			// Solves the ellipse equation for y, which gives y = radius.y * sqrt(1 -
			// x²/radius.x²).
			float y = Mathf.Sqrt((1f - num2 * num2 / (radius.x * radius.x)) * (radius.y * radius.y));
			Vector3 vector = new Vector3(num2, y, 0f);
			array[i] = vector;
			vector.y = -vector.y;
			array[halfVerticesCount * 2 - 1 - i] = vector;
		}
		return array;
	}

	/// <summary>
	/// Same construction as the XY outline, in the XZ plane.
	/// </summary>
	private Vector3[] GetEllipsePlainXZ(Vector3 radius, int halfVerticesCount)
	{
		Vector3[] array = new Vector3[halfVerticesCount * 2];
		for (int i = 0; i < halfVerticesCount; i++)
		{
			float num = (float)i / (float)(halfVerticesCount - 1);
			float num2 = 2f * radius.x * num - radius.x;
			float z = Mathf.Sqrt((1f - num2 * num2 / (radius.x * radius.x)) * (radius.z * radius.z));
			Vector3 vector = new Vector3(num2, 0f, z);
			array[i] = vector;
			vector.z = -vector.z;
			array[halfVerticesCount * 2 - 1 - i] = vector;
		}
		return array;
	}

	/// <summary>
	/// Same construction in the YZ plane, stepping along y instead of x.
	/// </summary>
	private Vector3[] GetEllipsePlainYZ(Vector3 radius, int halfVerticesCount)
	{
		Vector3[] array = new Vector3[halfVerticesCount * 2];
		for (int i = 0; i < halfVerticesCount; i++)
		{
			float num = (float)i / (float)(halfVerticesCount - 1);
			float num2 = 2f * radius.y * num - radius.y;
			float z = Mathf.Sqrt((1f - num2 * num2 / (radius.y * radius.y)) * (radius.z * radius.z));
			Vector3 vector = new Vector3(0f, num2, z);
			array[i] = vector;
			vector.z = -vector.z;
			array[halfVerticesCount * 2 - 1 - i] = vector;
		}
		return array;
	}
}
