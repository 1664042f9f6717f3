/*
 * Defines a zone from a polyline's absolute points, treated as a polygon in the horizontal XZ
 * plane. Containment ignores height, and random points are drawn by rejection sampling inside the
 * polygon's bounding box.
 */
using UnityEngine;

public class PolyLineZoneComponent : IZoneComponent, IZone
{
	public PolyLineComponent polyLine;

	protected sealed override void OnAwake()
	{
		Zone = this;

		// A polyline reference is required; without it awake throws before the base awake runs.
		if(polyLine == null)
		{
			throw new System.NullReferenceException("polyLine");
		}
		base.OnAwake();
	}

	public bool IsInside(UnityEngine.Vector3 point)
	{
		Vector3[] coordinates = polyLine.GetPositionsAbsolute();
		Vector2[] newPositions = coordinates.Convert(v => new Vector2(v.x, v.z));
		return MathUtils.IsPointInPolygon(newPositions, new Vector2(point.x, point.z));
	}

	public Vector3 GetRandomPoint()
	{
		var positions = polyLine.GetPositionsAbsolute();
		// The bounds start at the first point with zero size and grow to enclose all the others,
		// so at least one point is needed.
		var points = new Bounds(positions[0], Vector3.zero);
		for (int i = 0; i < positions.Length; ++i)
		{
			points.Encapsulate(positions[i]);
		}

		float randomXPoint = 0.0f;
		float randomZPoint = 0.0f;
		float yPoint = points.center.y;

		// Sampling repeats until a point falls inside, so the expected number of tries grows as
		// the polygon covers less of its box. Y stays fixed at the height of the bounds' centre.
		do
		{
			randomXPoint = UnityEngine.Random.Range(points.min.x, points.max.x);
			randomZPoint = UnityEngine.Random.Range(points.min.z, points.max.z);
		} while (IsInside(new Vector3(randomXPoint, yPoint, randomZPoint)) == false);

		return (new Vector3(randomXPoint, yPoint, randomZPoint));
	}
}
