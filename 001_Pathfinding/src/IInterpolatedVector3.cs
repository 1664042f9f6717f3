using UnityEngine;
using System;

/// <summary>
/// Интерфейс интерполируемого вектора
/// </summary>
public interface IInterpolatedVector3
{
	/// <summary>
	/// Координата в 3д пространстве
	/// </summary>
	/// <param name="k">
	/// [0..1] -->
	/// k=0 — Координата[first],
	/// k=1 — Координата[last]
	/// </param>
	Vector3 GetVector3(float k);
	/// <summary>
	/// Касательная, единичный вектор в заданной t координату в 3д пространстве
	/// </summary>
	/// <param name="k">
	/// [0..1] -->
	/// k=0 — Координата[first],
	/// k=1 — Координата[last]
	/// </param>
	Vector3 GetTangent(float k);
}

/// <summary>
/// Point on a circle around Origin: Vector3.forward rotated about RoatationAxis by StartAngle +
/// DeltaAngle·k degrees, times Radius. The path has that radius only when the axis is perpendicular
/// to forward; an axis parallel to forward leaves the point fixed.
/// </summary>
public class ArcInterpolatedVector3 : IInterpolatedVector3
{
	public ArcInterpolatedVector3(
		Vector3 origin, Vector3 roatationAxis, float radius, float startAngle, float deltaAngle)
	{
		Origin = origin;
		RoatationAxis = roatationAxis;
		Radius = radius;
		StartAngle = startAngle;
		DeltaAngle = deltaAngle;
	}

	public Vector3 Origin
	{
		get;
		protected set;
	}
	public Vector3 RoatationAxis
	{
		get;
		protected set;
	}
	public float Radius
	{
		get;
		protected set;
	}
	public float StartAngle
	{
		get;
		protected set;
	}
	public float DeltaAngle
	{
		get;
		protected set;
	}

	public Vector3 GetVector3(float k)
	{
		return Origin + Quaternion.AngleAxis(StartAngle + DeltaAngle*k, RoatationAxis) * Vector3.forward*Radius;
	}

	public Vector3 GetTangent(float k)
	{
		// Right or left, rotated by the same angle. This matches the direction of motion when
		// RoatationAxis is Vector3.up, where a positive angle turns forward toward right.
		return Quaternion.AngleAxis(StartAngle + DeltaAngle*k, RoatationAxis) * (DeltaAngle > 0f ? Vector3.right : Vector3.left);
	}

	public float GetArcLength()
	{
		// Degrees converted to radians, times Radius. Radius 2 over 90° gives π ≈ 3.14.
		return Mathf.PI*Radius * Mathf.Abs(DeltaAngle) / 180f;
	}
}

public class SegmentInterpolatedVector3 : IInterpolatedVector3
{
	public SegmentInterpolatedVector3(Vector3 begin, Vector3 end)
	{	
		Begin = begin;
		End = end;
	}

	public Vector3 Begin
	{
		get;
		set;
	}
	public Vector3 End
	{
		get;
		set;
	}
	public Vector3 GetVector3(float k)
	{
		return Vector3.Lerp(Begin, End, k);
	}
	public Vector3 GetTangent(float k)
	{
		// Same for every k, and zero when Begin equals End.
		return (End-Begin).normalized;
	}
	public float GetLength()
	{
		return (End-Begin).magnitude;
	}
}

public class PolylineInterpolatedVector3 : IInterpolatedVector3
{
	public PolylineInterpolatedVector3(Vector3[] vertices)
	{
		if(vertices == null)
		{
			throw new ArgumentNullException("vertices");
		}
		if(vertices.Length == 0)
		{
			throw new ArgumentException("vertices.Length must be greater than 0");
		}

		// The array is kept as given and the lengths are computed once, so changing its items
		// afterwards leaves Length and SegmentsLengths stale.
		Vertices = vertices;

		SegmentsLengths = Vertices.Length > 1 ? new float[Vertices.Length-1] : null;
		float length = 0f;
		// vertices.Length > 1, if vertices.Length == 1 then we avid this
		// loop at all
		for(int i = 1; i < Vertices.Length; ++i)
		{
			float segmentLength = (Vertices[i] - Vertices[i-1]).magnitude;
			SegmentsLengths[i-1] = segmentLength;
			length += segmentLength;
		}
		
		Length = length;
	}

	private Vector3[] Vertices {
		get;
		set;
	}
	private float[] SegmentsLengths {
		get;
		set;
	}
	public float Length
	{
		get;
		protected set;
	}
	public bool TangentInterpolation {
		get;
		set;
	}

	public Vector3 GetVector3(float k)
	{
		if(Vertices.Length < 2)
		{
			return Vertices[0];
		}

		float l = 0f;
		// vertices.Length > 1, cause if vertices.Length == 1 we return result
		// in the previous 'if'
		for(int i = 0; i < SegmentsLengths.Length; ++i)
		{
			l += SegmentsLengths[i];
			
			// When all vertices coincide, Length is 0, l / Length is NaN and never >= k, so the
			// loop falls through to the l == 0 check.
			float offset = l / Length;
			if(offset >= k && SegmentsLengths[i] > 0f)
			{
				// Fraction within segment i. Example: segments 2 and 2 with k = 0.75 stop at l =
				// 4, giving 1 − (4 − 3)/2 = 0.5, the middle of the second segment. A k below 0
				// gives a negative fraction and extrapolates before the first vertex.
				float firstPointOffset = 1 - (l - k*Length)/SegmentsLengths[i];
				
				return (Vertices[i+1]*firstPointOffset) +
						(Vertices[i]*(1-firstPointOffset));
			}
		}
		
		// If all polyline vertices are equal then
		// l should be 0f;
		if (l == 0f)
		{
			return Vertices[0];
		}
		// Полилиния кончилась, но k еще > 1f => экстраполируем последный сегмент
		// полилинии до посинения, длинной равной длине пройденному остатку
		// k - 1 -- оставшееся k от последнего сегмента
		if(k > 1f)
		{
			// это оставшийся конец пути, так как к 1f может приближаться только
			// последний сегмент полилинии, вычисляем остаток пути
			float tailLengh = 
				Length*(k - 1f);
			
			// соответсвенно, в обратном порядке сначала проверяем последние сегменты
			// полилинии, на случай нулевых длин сегментов
			for (int i = SegmentsLengths.Length-1; i >= 0; --i)
			{
				if(SegmentsLengths[i] > 0f)
				{
					// Extends past the last vertex by tailLengh along the last non-zero segment.
					// Length 4 with k = 1.25 goes 1 unit beyond it.
					float offset = 1f + tailLengh/SegmentsLengths[i];
					return 
						(Vertices[i+1]*offset) +
						(Vertices[i]*(1-offset));
				}
			}
		}
		
		return Vector3.zero;
	}
	
	public Vector3 GetTangent(float k)
	{
		if(Vertices.Length < 2)
		{
			return Vector3.zero;
		}
	
		float l = 0f;
		// vertices.Length > 1, cause if vertices.Length == 1 we return result
		// in the previous 'if'
		for(int i = 0; i < SegmentsLengths.Length; ++i)
		{
			l += SegmentsLengths[i];
			
			float offset = l / Length;
			if(offset >= k)
			{
				// Direction of the segment holding k; a zero-length segment gives a zero vector.
				return (Vertices[i+1]-Vertices[i]).normalized;
			}
		}
		
		// If all polyline vertices are equal then
		// l should be 0f;
		if (l == 0f)
		{
			return Vector3.zero;
		}
		// Полилиния кончилась, но k еще > 1f => берем касательную
		// последнего сегмента полилинии ненулевой длины
		if(k > 1f)
		{
			// в обратном порядке сначала проверяем последние сегменты
			// полилинии, на случай нулевых длин сегментов
			for (int i = SegmentsLengths.Length-1; i >= 0; --i)
			{
				if(SegmentsLengths[i] > 0f)
				{
					return (Vertices[i+1]-Vertices[i]).normalized;
				}
			}
		}
	
		return Vector3.zero;
	}
	
	public float GetLength()
	{
		return Length;
	}
}
