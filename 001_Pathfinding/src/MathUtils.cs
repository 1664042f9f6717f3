using UnityEngine;

using System.Collections.Generic;
using System;
using System.Linq;


public static class MathUtils
{
	/// <summary>
	/// Represents point with integer coords
	/// </summary>
	public struct Point
	{
		public int X;
		public int Y;
		
		public Point(int x, int y)
		{
			X = x;
			Y = y;
		}
	}

	#region Bresenham Algorithm
	static void Swap<T>(ref T a, ref T b)
	{
		T temp = a;
		a = b;
		b = temp;
	}

	public static List<Point> BresenhamLine(Point p0, Point p1)
	{
		return BresenhamLine(p0.X, p0.Y, p1.X, p1.Y);
	}

	public static List<Point> BresenhamLine(int x0, int y0, int x1, int y1)
	{
		return BresenhamLine(x0, y0, x1, y1, 1);
	}
	/// <param name="estimatedPointsCount">
	/// Estimated count of points.
	/// If we know in advance that we need maximum X points out of 
	/// N generated in line, we can count it to avoid unnecessary 
	/// memory reservation.
	/// </param>
	public static List<Point> BresenhamLine(int x0, int y0, int x1, int y1, int estimatedPointsCount)
	{
		// estimatedPointsCount only sets the initial capacity. The line always gets (larger delta
		// + 1) points, and the list grows past the estimate when needed.
		List<Point> line = new List<Point>(estimatedPointsCount);
		
		// The loop always walks the axis with the larger delta, so each step moves exactly one
		// cell on it and at most one on the other. A steep line is transposed here and transposed
		// back when its points are added.
		bool steep = Math.Abs(y1 - y0) > Math.Abs(x1 - x0);
		
		if (steep)
		{
			// Transpose for steep line
			Swap (ref x0, ref y0);
			Swap (ref x1, ref y1);
		}
		
		// Points are always produced toward increasing x in the walked axes, so after this swap
		// the list starts at p1 rather than p0.
		if (x0 > x1)
		{
			Swap (ref x0, ref x1);
			Swap (ref y0, ref y1);
		}
		
		int deltaX = x1 - x0;
		int deltaY = Math.Abs(y1 - y0);
		int error = 0;
		
		int step;
		int y = y0;
		
		if (y0 < y1)
		{
			// small optimization: we always add this 
			// value so it's better to put it in a var
			step = 1;
		} else {
			step = -1;
		}
		
		for (int x = x0; x <= x1; ++x)
		{
			if (steep)
			{
				line.Add(new Point(y, x));
			} else {
				line.Add(new Point(x, y));
			}
			
			// Comparing 2*error with deltaX keeps the half-cell threshold in integers. Example
			// (0,0)-(4,2): deltaX 4, deltaY 2, points (0,0),(1,1),(2,1),(3,2),(4,2).
			error += deltaY;
			
			// If the accumulated error reaches half of delta X,
			// we make one more step on Y axis and subtract
			// delta X from the error, so that the unused error
			// value is carried over to the next step
			
			if (2 * error >= deltaX)
			{	
				y += step;
				error -= deltaX;
			}
		}
		
		return line;
	}
	#endregion
	
	#region Catmull-Rom
	/// <summary>
	/// Interpolates in time t (range [0, 1]) 
	/// along spline defined by p1 and p2. 
	/// p0 and p3 used to calculate tangents (affects spline curvature)
	/// </summary>
	public static Vector3 CatmullRom(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
	    // This is the Catmull-Rom cubic a + bt + ct² + dt³. At t=0 it gives p1, and at t=1 the
	    // terms sum to p2.
	    Vector3 a = 0.5f * (2f*p1);
	    Vector3 b = 0.5f * (p2-p0);
	    Vector3 c = 0.5f * (2f*p0 - 5f*p1 + 4f*p2 - p3);
	    Vector3 d = 0.5f * (-p0 + 3f*p1- 3f*p2 + p3);
	    
	    Vector3 pos = a + b*t + c*t*t + d*t*t*t;
	    return pos;
	}
	
	public static Vector3 CatmullRom(float t, Vector3[] controlPoints)
	{
		// controlPoints needs at least four items, and only the first four are read.
		return CatmullRom (t, controlPoints[0], controlPoints[1], controlPoints[2], controlPoints[3]);
	}
	
	public static Vector3 CatmullRomTangent(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		// Central difference over ±0.001 in t, of which only the direction is kept. When the two
		// samples coincide, normalized yields a zero vector.
		Vector3 pos1 = CatmullRom (t - 0.001f,  p0, p1, p2, p3);
		Vector3 pos2 = CatmullRom (t + 0.001f, p0, p1, p2, p3);
		
		return (pos2 - pos1).normalized;
	}
	
	public static Vector3 CatmullRomTangent(float t, Vector3[] controlPoints)
	{
		return CatmullRomTangent (t, controlPoints[0], controlPoints[1], controlPoints[2], controlPoints[3]);
	}
	#endregion
	
	#region Line Supercover
	/// <summary>
	/// "Supercover line (x1, z1, x2, z2)" 
	/// </summary>
	/// <returns>
	/// List of cells in the line (from begin to end)
	/// </returns>
	public static List<Cell> LineSupercover(Cell begin, Cell end)
	{
		return LineSupercover (begin.x, begin.z, end.x, end.z);
	}
	public static List<Cell> LineSupercover(int x1, int z1, int x2, int z2)
	{
		// Capacity hint only. Exact corner crossings add two side cells, so the list can grow
		// beyond it.
		int estimatedPointsCount = Mathf.Abs(x1 - x2) + Mathf.Abs(z1 - z2);
		List<Cell> points = new List<Cell>(estimatedPointsCount);
		
		int  ai, i, s, dx, dz, dx2, dz2, ddx;
		int z = z1;
		int x = x1;
		
		int deltax = x2 - x1;
		int deltaz = z2 - z1;
		
		// The start cell is always first, and a zero-length line returns just that cell.
		points.Add(new Cell(x1, z1));
		
		if (deltaz < 0) 
		{
			dz = -1; 
			deltaz = -deltaz; 
		} else {
			dz = 1;
		}
		
		if (deltax < 0) 
		{
			dx = -1; 
			deltax = -deltax;
		} else {
			dx = 1;
		}
		
		dz2 = 2*deltaz; 
		dx2 = 2*deltax;
		
		// ai is the minor-axis error scaled by two. ddx keeps its value from before the step, so
		// the side cell can be chosen from where the line crossed the cell edge.
		if (dx2 >= dz2) 
		{
			ddx = ai = deltax;

			for (i = 0; i < deltax; ++i) 
			{
				x += dx;
				ai += dz2;
				
				if (ai > dx2) 
				{
					z += dz;
					ai -= dx2;
					
					// ai + ddx against dx2 tells which side of the shared corner the line passed.
					// Less adds the cell at the new x and old z, greater adds the old x and new z,
					// and equal means it crossed the corner exactly, so both are added. Example
					// (0,0)-(2,2): (0,0),(1,0),(0,1),(1,1),(2,1),(1,2),(2,2).
					if (ai + ddx < dx2)
					{
						points.Add(new Cell(x, z - dz));
					} else if (ai + ddx > dx2) {
						points.Add(new Cell(x - dx, z));
					} else {
						points.Add(new Cell(x, z - dz));
						points.Add(new Cell(x - dx, z));
					}
				}
				
				points.Add(new Cell(x, z));
				ddx = ai;
			}
		} else {
			// The same walk with x and z exchanged, for lines steeper in z.
			ddx = ai = deltaz;
			
			for (i = 0; i < deltaz; ++i) 
			{
				z += dz;
				ai += dx2;
				
				if (ai > dz2) 
				{
					x += dx;
					ai -= dz2;
					
					if (ai + ddx < dz2)
					{
						points.Add(new Cell(x - dx, z));
					} else if (ai + ddx > dz2) {
						points.Add(new Cell(x, z - dz));
					} else {
						points.Add(new Cell(x - dx, z));
						points.Add(new Cell(x, z - dz));
					}
				}
				
				points.Add(new Cell(x, z));
				ddx = ai;
			}
		}
		
		return points;
	}

    /// <summary>
    /// "Supercover line (x1, z1, x2, z2)"
    /// Для вещественных чисел, не основана на других вариантах из нашей библиотеки,
    /// они слишком сильно портят алгоритм.
    /// </summary>
    /// <param name="includeAdditionalWhenDiagonal">
    /// Нужно ли включать ячейки, в которые попадает луч уже в последний момент.
    /// Эти ячейки добавляются при попадании в угол рядом с другой проходимой клеткой
    /// </param>
    /// <returns>
    /// List of cells in the line (from begin to end)
    /// </returns>
    public static List<Cell> LineSupercover(CellF begin, CellF end, bool includeAdditionalWhenDiagonal)
    {
        return LineSupercover(begin.x, begin.z, end.x, end.z, includeAdditionalWhenDiagonal);
    }
    public static List<Cell> LineSupercover(float x1, float z1, float x2, float z2, bool includeAdditionalWhenDiagonal)
    {
        // +1 because the start cell is always added, even for a zero-length line.
        int estimatedPointsCount = (int)(Mathf.Abs(x1 - x2) + Mathf.Abs(z1 - z2)) + 1;
        List<Cell> points = new List<Cell>(estimatedPointsCount);

        float dx = x2 - x1;
        float dz = z2 - z1;

        // Cells are the floor of the coordinates; the end cell is taken a hair back along the line,
        // so an end exactly on a border or corner belongs to the cell the line comes from.
        int desiredX = Mathf.FloorToInt(x2 - dx * 0.0001f);
        int desiredZ = Mathf.FloorToInt(z2 - dz * 0.0001f);

        int currentX = Mathf.FloorToInt(x1);
        int currentZ = Mathf.FloorToInt(z1);

        points.Add(new Cell(currentX, currentZ));

        // Position of the start point inside its cell, each coordinate in [0, 1). CellNextOctant
        // replaces it with the entry point in every next cell.
        float cellOctanX = x1 - Mathf.FloorToInt(x1);
        float cellOctanZ = z1 - Mathf.FloorToInt(z1);

        // Stops on the cell holding the end point. Only the direction from dx and dz decides each
        // step, so the walk relies on every step heading toward that cell.
        while (currentX != desiredX || currentZ != desiredZ)
        {
            Cell step = CellNextOctant(cellOctanX, cellOctanZ, dx, dz, out cellOctanX, out cellOctanZ);
            
            // A diagonal step means the ray went exactly through a cell corner. Both cells
            // touching that corner are added before the diagonal cell.
            if(includeAdditionalWhenDiagonal)
            {
                if(step.x != 0 && step.z != 0)
                {
                    points.Add(new Cell(currentX, currentZ + step.z));
                    points.Add(new Cell(currentX + step.x, currentZ));
                }
            }

            currentX += step.x;
            currentZ += step.z;

            points.Add(new Cell(currentX, currentZ));
        }

        return points;
    }
    /// <summary>
    /// In cell cell-cordinates gives next octant (first field in result) and octant coordinates of point where 
    /// ray crossed this octant. dx and dz defines ray orientation.
    /// </summary>
    public static Cell CellNextOctant(float x, float z, float dx, float dz, out float octanX, out float octanZ)
    {
        int stepX = 0;
        int stepZ = 0;
        
        // Axis-aligned ray: step only along the nonzero axis and enter the next cell at its near
        // border, 0 when moving positive and 1 when negative. When dx and dz are both zero, the
        // step is (0, 0) and the position is kept.
        if(dx == 0f || dz == 0f)
        {
            if(dx != 0f)
            {
                stepX = dx > 0f ? 1 : -1;
                octanX = dx > 0f ? 0 : 1;
            }else{
                octanX = x;
            }
            if(dz != 0f)
            {
                stepZ = dz > 0f ? 1 : -1;
                octanZ = dz > 0f ? 0 : 1;
            }else{
                octanZ = z;
            }
            return new Cell(stepX, stepZ);
        }
        
        float k = dz / dx;
        float invK = dx / dz;
        
        // Distance along x to the border the ray heads for, then the z the ray would have at that
        // border.
        float deltaX = dx > 0f ? (1f - x) : (-x);
        float diffZAtDeltaX = k * deltaX;

        float endZ = z + diffZAtDeltaX;

        // endZ outside [0, 1] means the ray leaves through a z border first. The entry x is where
        // the ray meets that border.
        if(endZ >= 1f)
        {
            stepZ = 1;
            octanX = x + invK * (1f - z);
            octanZ = 0f;
        }else if(endZ <= 0f)
        {
            stepZ = -1;
            octanX = x + invK * (-z);
            octanZ = 1f;
        }else{
            octanX = 0f;
            octanZ = 0f;
        }

        // This is also true when endZ is exactly 0 or 1, where the branch above already set stepZ.
        // The ray then hits a corner and the step becomes diagonal. Example x=0.5, z=0.5, dx=dz=1:
        // endZ is 1, step (1, 1), entry (0, 0).
        if(endZ <= 1f && endZ >= 0f)
        {
            if(dx > 0f)
            {
                stepX = 1;
                octanX = 0f;
            }else{
                stepX = -1;
                octanX = 1f;
            }
            if(stepZ > 0)
            {
                octanZ = 0f;
            }else if(stepZ < 0){
                octanZ = 1f;
            }else{
                octanZ = endZ;
            }
        }

        return new Cell(stepX, stepZ);
    }
	#endregion
	
	#region Vector Math
	
	/// <summary>
	/// Returns signed angle (in degrees) between two vectors
	/// around the normal n.
	/// </summary>
	public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
    {
        // Result lies within -180..180 and the lengths of v1 and v2 cancel out. n should be unit
        // length and perpendicular to both; otherwise the sine term is scaled and the angle skews.
        return Mathf.Atan2(
            Vector3.Dot(n, Vector3.Cross(v1, v2)),
            Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
    }
	
	/// <param name="angle">0-180</param>
	public static Vector3 RandomVector(Vector3 baseV, float angle)
	{
		return RandomVector(baseV, 0, angle);
	}
	
	/// <param name="minAngle">-180 - 180</param>
	/// <param name="maxAngle">-180 - 180</param>
	/// <returns>
	/// A <see cref="Vector3"/>
	/// </returns>
	public static Vector3 RandomVector(Vector3 baseV, float minAngle, float maxAngle)
	{		
		// find quaternion from forward vector to our bullet's base vector
		Quaternion fwdRot = 
			Quaternion.FromToRotation(Vector3.forward, baseV);
		
		// The integer overload of Random.Range excludes its upper bound, so the spin is a whole
		// degree in 0..359. Read the product below right to left: forward is tilted about x within
		// [minAngle, maxAngle], spun about forward, turned onto baseV and scaled to its length. A
		// zero baseV therefore gives a zero vector.
		Quaternion randomY = Quaternion.AngleAxis(
			UnityEngine.Random.Range(0, 360), Vector3.forward);
		
		// make rotation along x-axis of our coordinates (figure it out yourself)
		Quaternion rangeX = Quaternion.AngleAxis(
			UnityEngine.Random.Range(minAngle, maxAngle), Vector3.right);
			
		// get direction vector
		return 
			fwdRot *		// ... then rotate it by same rotation
			randomY *
			rangeX *
			Vector3.forward * //  create a direction vector
			baseV.magnitude;
	}
	
	/// <summary>
	/// Вращает вектор на угол вокруг заданного вектора оси вращения
	/// </summary>
	/// <param name="angle">
	/// Угол в градусах
	/// </param>
	/// <param name="upVector">
	/// Вектор оси вращения
	/// </param>
	public static Vector3 RotateVector(this Vector3 vector, float angle, Vector3 upVector)
	{
		return Quaternion.AngleAxis(angle, upVector) * vector;
	}
	
	/// <summary>
	/// ay = Move(ax, dy, true, false, true)
	/// </summary>
	/// <param name="destinationVector">
	/// При false в координату копируется значение из этого вектора
	/// </param>
	/// <param name="sourceVector">
	/// При true в координату копируется значение из этого вектора
	/// </param>
	public static Vector3 MoveCoords(Vector3 destinationVector, Vector3 sourceVector, bool x, bool y, bool z)
	{
		// Each flag picks per axis: true takes sourceVector, false keeps destinationVector.
		// Example: flags true, false, true with destination (1,2,3) and source (7,8,9) give
		// (7,2,9).
		return new Vector3(
			x ? sourceVector.x : destinationVector.x,
			y ? sourceVector.y : destinationVector.y,
			z ? sourceVector.z : destinationVector.z);
	}
	
	public static float RandomDeviation(float val, float deviation)
	{
		// Scales val by a uniform factor in [1 - deviation, 1 + deviation]. val 10 with deviation
		// 0.2 gives 8..12.
		return (UnityEngine.Random.value * deviation * 2 - deviation + 1) * val;
	}
	
	public static float Clamp(float val, float min, float max)
	{
		if (min > val)
			return min;
		else if (val > max)
			return max;
		else
			return val;
	}
	
	public static float ClampUE(float value, float min, float max)
	{	
		if (value < min)
		{
			value = min;
		} else if (value > max) 
		{
			value = max;
		}
		
		return value;
	}
	
	public static float AngleNormalizedWithSign(float angle)
	{
		// C# % keeps the sign of the dividend: 370 gives 10 and -370 gives -10, so the result lies
		// in (-360, 360).
		return angle % 360f;
	}
	public static float AngleNormalized(float angle)
	{
		angle = AngleNormalizedWithSign(angle);
			// -10 becomes 350, so the result lies in [0, 360).
			if(angle < 0f)
				angle += 360f;
		return angle;
	}
	public static float AngleNormalized180WithSign(float angle)
	{
		angle = AngleNormalizedWithSign(angle);
		// 270 gives -90 and -270 gives 90. Exactly 180 and -180 are kept as they are.
		if(angle > 180f)
			angle -= 360f;
		if(angle < -180f)
			angle += 360f;
		return angle;
	}
	
	public static Vector3 Vector3ToPlaneProjection(Vector3 planeNormal, Vector3 vector)
	{
		// planeNormal must be unit length; otherwise the removed component is scaled by its
		// squared length.
		Vector3 projToPlayerYPlane = 
			Vector3.Dot(vector, planeNormal) * planeNormal;
		
		return vector - projToPlayerYPlane;
	}

	/// <summary>
	/// a = b / b.sqrMagnitude * Vector2.Dot(a, b); — проекция вектора a на вектор b
	/// Vector2.Dot(a, b) — скалярное произведение векторов a и b.
	/// Тоесть если нормаль n нормализована, то проекция на нее будет вычислена по формуле
	/// n * Vector2.Dot(v, n)
	/// </summary>
	public static Vector2 Vector2Projection(Vector2 vector, Vector2 onVector)
	{
		// onVector must be non-zero. Dividing by sqrMagnitude avoids normalising and its square
		// root.
		return onVector / onVector.sqrMagnitude * Vector2.Dot(vector, onVector);
	}
	public static Vector2 Vector2ProjectionNormalized(Vector2 vector, Vector2 onNormalized)
	{
		// Correct only when onNormalized has unit length.
		return onNormalized * Vector2.Dot(vector, onNormalized);
	}
	
	/// <summary>
	/// Generates random shuffled array of indexes
	/// </summary>
	/// <param name="count">
	/// Count of indexes to generate.
	/// 
	/// If you give arr.Length the result would be something like
	/// { 10, 5, 2, 1, 4, 3, 8, 7, 9, 6, 0 }, where length = arr.Length
	/// </param>
	public static int[] RandomIndexesNoDuplicates(int count)
	{
		// A count of 0 yields an empty array, and a negative count makes the array creation throw.
		int[] arr = new int[count];
		
		for (int i = 0; i < count; ++i) 
		{
			arr[i] = i;
		}
		
		return ArrayTools.Shuffle(arr);
	}

    public static Boolean IsPointInPolygon(Vector2[] polygon, Vector2 point)
    {
        bool inside = false;

        // Even-odd ray cast. j trails i and starts at the last vertex, so the closing edge from
        // last to first is tested too. An empty polygon returns false.
        for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
        {
            // An edge counts only when its ends lie on opposite sides of point.y, which also keeps
            // the divisor from being zero. The x test checks that the crossing lies to the right
            // of the point.
            if ((polygon[i].y > point.y) != (polygon[j].y > point.y)
                && (point.x < (polygon[j].x - polygon[i].x) * (point.y - polygon[i].y) / (polygon[j].y - polygon[i].y) + polygon[i].x))
            {
	           	inside = !inside;
            }
        }

        return inside;
    }
	
	/// <summary>
	/// Custom version of Bounds.CalculateBounds
	/// </summary>
	/// <exception cref='NullReferenceException'>
	/// Is thrown when v is null
	/// </exception>
	public static Bounds CalculateBounds(Vector3[] v)
	{
		if (v == null)
		{
			throw new NullReferenceException("v");
		}
		
		// Starting from v[0] with zero size keeps the origin out of the box. An empty array fails
		// here on v[0].
		Bounds b = new Bounds(v[0], Vector3.zero);
		for (int i = 0; i < v.Length; ++i) {
			b.Encapsulate(v[i]);
		}
		return b;
	}
	
	/// <summary>
	/// Returns:
	/// Angle — нормализованный и обрезанный угол;
	/// clamped — обрезан ли угол.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max, out bool clamped)
	{
		// The limits are compared after the angle is reduced to -180..180, so give them in that
		// range. Example: 350 with limits -30..30 becomes -10 and is not clamped.
		angle = AngleNormalized180WithSign(angle);

		if (angle < min)
		{
			angle = min;
			clamped = true;
		} else if (angle > max) {
			angle = max;
			clamped = true;
		} else {
			clamped = false;
		}
		
		return angle;
	}
	#endregion
	
	#region Circle-Circle Tangents
	/// <summary>
	/// Результат вычисления касательных для стандартного случая,
	/// когда радиус первого круга меньше или равен радиусу второго.
	/// </summary>
	public struct CircleCircleTangentsResult
	{
		/// <summary>
		/// Итоговое кол-во касательных, при:
		/// — их бесконечности, if (x1 == x2 && r1 == r2),
		/// — их отсутствии, if (d + r1 < r2),
		/// — их наличии, if (d + r1 >= r2).
		/// </summary>
		public TangentsCount tangentsCount;
		/// <summary>
		/// Внещняя касательная, расположенная левее относительно вектора
		/// связывающего точки и из c1 до c2
		/// — Точка первого круга
		/// </summary>
		public Vector2 exteriorTangentLeftP1;
		/// <summary>
		/// Внещняя касательная, расположенная левее относительно вектора
		/// связывающего точки и из c1 до c2
		/// — Точка второго круга
		/// </summary>
		public Vector2 exteriorTangentLeftP2;
		/// <summary>
		/// Внещняя касательная, расположенная правее относительно вектора
		/// связывающего точки и из c1 до c2
		/// — Точка первого круга
		/// </summary>
		public Vector2 exteriorTangentRightP1;
		/// <summary>
		/// Внещняя касательная, расположенная правее относительно вектора
		/// связывающего точки и из c1 до c2
		/// — Точка второго круга
		/// </summary>
		public Vector2 exteriorTangentRightP2;
		/// <summary>
		/// Внутренняя касательная.
		/// </summary>
		public Vector2 interiorTangentLeftToRightP1;
		/// <summary>
		/// Внутренняя касательная.
		/// </summary>
		public Vector2 interiorTangentLeftToRightP2;
		/// <summary>
		/// Внутренняя касательная.
		/// </summary>
		public Vector2 interiorTangentRightToLeftP1;
		/// <summary>
		/// Внутренняя касательная.
		/// </summary>
		public Vector2 interiorTangentRightToLeftP2;
		/// <summary>
		/// Кол-во касательных.
		/// </summary>
		public enum TangentsCount
		{
			Infinity = -1, /*< Бесконечно много касательных, когда круги сливаются в один*/
			Zero = 0,		/*< Нет касательных, один круг лежит внутри другого*/
			One = 1,		/*< Одна касательная, круги пересекаются в одной внутренней точке*/
			Two = 2,		/*< Две касательных, круги пересекаются в двух точках, набочку*/
			Three = 3,		/*< Три касательных, круги соприкасаются снаружи*/
			Four = 4,		/*< Четыре касательных, круги не имеют общих точек, расположены рядом*/
		};
	}
	/// <summary>
 	/// Вычисляет касательные к двум окружностям, задавая центры и радиусы.
	/// </summary>
	/// <param name="c1">
 	/// Координаты центра первого круга.
	/// </param>
	/// <param name="radius1">
	/// Радиус первого круга
	/// </param>
	/// <param name="c2">
 	/// Координаты центра второго круга.
	/// </param>
	/// <param name="radius2">
	/// Радиус второго круга
	/// </param>
	public static CircleCircleTangentsResult CircleCircleTangent2(
		Vector2 c1, float radius1, Vector2 c2, float radius2)
	{		
		CircleCircleTangentsResult result;
		
		if(radius1 > radius2)
		{
			// Solved with the circles exchanged so that radius1 <= radius2 below. This reverses
			// the c1→c2 direction, so left and right trade places, and so do the P1 and P2 ends.
			// The swaps map the result back.
			result = CircleCircleTangent2(c2, radius2, c1, radius1);
			Swap(ref result.exteriorTangentLeftP1, ref result.exteriorTangentRightP2);
			Swap(ref result.exteriorTangentLeftP2, ref result.exteriorTangentRightP1);
			Swap(ref result.interiorTangentLeftToRightP1, ref result.interiorTangentRightToLeftP2);
			Swap(ref result.interiorTangentLeftToRightP2, ref result.interiorTangentRightToLeftP1);
			return result;
		}
		
		result.exteriorTangentLeftP1 = Vector3.zero;
		result.exteriorTangentLeftP2 = Vector3.zero;
		result.exteriorTangentRightP1 = Vector3.zero;
		result.exteriorTangentRightP2 = Vector3.zero;
		result.interiorTangentLeftToRightP1 = Vector3.zero;
		result.interiorTangentLeftToRightP2 = Vector3.zero;
		result.interiorTangentRightToLeftP1 = Vector3.zero;
		result.interiorTangentRightToLeftP2 = Vector3.zero;
		
		// http://ru.onlinemschool.com/math/library/analytic_geometry/circle_circle/
		Vector2 dir12Vect = (c2 - c1);		
		float sqrDist12 = dir12Vect.sqrMagnitude;
		float dist12 = Mathf.Sqrt(sqrDist12);
		Vector2 dist12NormVect = dir12Vect/dist12;
		
		if(c1 == c2 && radius1 == radius2)
		{
			result.tangentsCount = CircleCircleTangentsResult.TangentsCount.Infinity;
			return result;
		}
		
		// Comparisons here and below are exact float equality. Touching is reported only on an
		// exact match, and nearly touching circles fall into the neighbouring case.
		if(dist12 + radius1 < radius2)
		{
			result.tangentsCount = CircleCircleTangentsResult.TangentsCount.Zero;
			return result;
		}
		
		if(dist12 + radius1 == radius2)
		{
			result.tangentsCount = CircleCircleTangentsResult.TangentsCount.One;
			result.exteriorTangentLeftP1 = 
			result.exteriorTangentLeftP2 =
			result.exteriorTangentRightP1 =
			result.exteriorTangentRightP2 = c2 + dist12NormVect * radius2;
			return result;
		}
		
		// вычисление внешних касательных
		float radiusDiff21 = (radius2-radius1);
		Vector2 normalVectorToTangent;
		// Equal radii would make k infinite, so that case uses plain perpendiculars in the else
		// branch.
		if(radiusDiff21 != 0f)
		{
			// Таким образом нормаль к касательной можно найти из "прямоугольного
			// треугольника, одна сторона которого равна разности радиусов
			// окружностей, вторая сторона – расстоянию между центрами окружностей,
			// а гипотенуза относится к внешним (от меньшей окружности) или к
			// внутренним (между окружностями) касательным."
			float sqrt = Mathf.Sqrt(sqrDist12 - (radius2-radius1)*(radius2-radius1));
			
			float k = sqrt / radiusDiff21 ;
			
			normalVectorToTangent.y = (dir12Vect.x * k - dir12Vect.y)/(1+k*k);
			normalVectorToTangent.x = normalVectorToTangent.y * k - dir12Vect.x;
			
			// Only the left tangent is solved. The right tangent points are the left ones mirrored
			// across the centre line as 2·proj(p) − p, with the projection taken onto dir12Vect.
			Vector2 normalVectorToTangentNormalized = normalVectorToTangent.normalized;
			Vector2 p1Left = normalVectorToTangentNormalized * radius1;
			Vector2 p2Left = normalVectorToTangentNormalized * radius2;
			Vector2 dir12NormMulDot21Left =
				dir12Vect/sqrDist12 * Vector2.Dot(p1Left, dir12Vect);
			Vector2 p1RightMirroredLeft = 
				2*dir12NormMulDot21Left - p1Left;
			Vector2 dir12NormMulDot21LeftMirroredLeft =
				dir12Vect/sqrDist12 * Vector2.Dot(p2Left, dir12Vect);
			Vector2 p2RightMirroredLeft =
				2*dir12NormMulDot21LeftMirroredLeft - p2Left;
			
			result.exteriorTangentLeftP1 = c1 + p1Left;
			result.exteriorTangentLeftP2 = c2 + p2Left;
			result.exteriorTangentRightP1 = c1 + p1RightMirroredLeft;
			result.exteriorTangentRightP2 = c2 + p2RightMirroredLeft;
		}else{
			// With equal radii the exterior tangents run parallel to the centre line, offset by
			// radius1 along (-y, x) for left and (y, -x) for right.
			normalVectorToTangent.x = -dir12Vect.y/dist12;
			normalVectorToTangent.y = dir12Vect.x/dist12;
			normalVectorToTangent *= radius1;
			Vector2 normalVectorToTangentRight =
				new Vector2(dir12Vect.y/dist12, -dir12Vect.x/dist12 ) * radius1;
			
			result.exteriorTangentLeftP1 = c1 + normalVectorToTangent;
			result.exteriorTangentLeftP2 = c2 + normalVectorToTangent;
			result.exteriorTangentRightP1 = c1 + normalVectorToTangentRight;
			result.exteriorTangentRightP2 = c2 + normalVectorToTangentRight;
		}
		
		// вычисление внутреннных касательных
		if(dist12 == radius1 + radius2)
		{
			result.tangentsCount = CircleCircleTangentsResult.TangentsCount.Three;
			// Externally touching circles share one interior tangent point, which is stored in all
			// four interior fields.
			result.interiorTangentLeftToRightP1 = c1 +	dist12NormVect*radius1;
			result.interiorTangentLeftToRightP2 = result.interiorTangentLeftToRightP1;
			result.interiorTangentRightToLeftP1 = result.interiorTangentLeftToRightP1;
			result.interiorTangentRightToLeftP2 = result.interiorTangentLeftToRightP1;
			return result;
		}else if(dist12 < radius1 + radius2)
		{
			// Overlapping circles have no interior tangents, so the interior fields stay zero.
			result.tangentsCount = CircleCircleTangentsResult.TangentsCount.Two;
			return result;
		}
		
		float sum12 = radius1+radius2;
		float sqrXMinusY =
			Mathf.Sqrt(sqrDist12-(sum12*sum12));
		float kLeftMinus =
			sqrXMinusY/sum12 ;
		normalVectorToTangent.y = (dir12Vect.x*kLeftMinus - dir12Vect.y)/(1+kLeftMinus*kLeftMinus);
		normalVectorToTangent.x = ((normalVectorToTangent.y) * kLeftMinus - dir12Vect.x);
		
		// Interior tangents cross between the circles. The first circle's point lies against the
		// normal and the second's along it, each scaled by its radius over the sum. The other
		// interior tangent is mirrored across the centre line as above.
		Vector2 p1LeftMinus =
			-normalVectorToTangent*radius1/sum12;
		Vector2 p2LeftMinus =
			normalVectorToTangent*radius2/sum12;
		Vector2 dir12NormMulDot21LeftMinus =
			dir12Vect/sqrDist12*Vector2.Dot(p1LeftMinus,dir12Vect);
		Vector2 p1RightMinusMirroredLeftMinus =
			2*dir12NormMulDot21LeftMinus-p1LeftMinus;
		Vector2 dir12NormMulDot21LeftMinusMirroredLeftMinus =
			dir12Vect/sqrDist12*Vector2.Dot(p2LeftMinus,dir12Vect);
		Vector2 p2RightMinusMirroredLeftMinus =
			2*dir12NormMulDot21LeftMinusMirroredLeftMinus-p2LeftMinus;
		result.interiorTangentLeftToRightP1 = c1 + p1RightMinusMirroredLeftMinus;
		result.interiorTangentLeftToRightP2 = c2 + p2RightMinusMirroredLeftMinus;
		result.interiorTangentRightToLeftP1 = c1 + p1LeftMinus;
		result.interiorTangentRightToLeftP2 = c2 + p2LeftMinus;
		
		result.tangentsCount = CircleCircleTangentsResult.TangentsCount.Four;
		return result;
	}
	#endregion
	
	#region Line Distance
	/// <summary>
	/// d = |[(P2-P1)x(P1-P0)]|/|P2-P1|
	/// </summary>
	public static float LinePointDistance(Vector3 lineP1, Vector3 lineP2, Vector3 point)
	{
		// Distance to the infinite line, not the segment. lineP1 and lineP2 must differ or the
		// divisor is zero.
		return Vector3.Cross(lineP2-lineP1, lineP1-point).magnitude/(lineP2-lineP1).magnitude;
	}
	public static float PolyLineLength(Vector3[] polyLine, bool segmentsAsSqrMagnitude)
	{
	    if(polyLine == null)
		{
			throw new ArgumentNullException("polyLine");
		}
		
	    float sum = 0f;
		
		// Fewer than two points gives 0. With segmentsAsSqrMagnitude each segment adds its squared
		// length: segments 3 and 4 give 25, not 7 or 49.
		for (int i = 1; i < polyLine.Length; ++i)
		{
			if(segmentsAsSqrMagnitude)
			{
				sum += (polyLine[i] - polyLine[i-1]).sqrMagnitude;
			}else{
           		sum += (polyLine[i] - polyLine[i-1]).magnitude;
			}
        }
        
		return sum;
	}
	public static float PolyLineLength(List<Vector3> polyLine, bool segmentsAsSqrMagnitude)
	{
	    if(polyLine == null)
		{
			throw new ArgumentNullException("polyLine");
		}

	    float sum = 0f;

		for (int i = 1; i < polyLine.Count; ++i)
		{
			if(segmentsAsSqrMagnitude)
			{
				sum += (polyLine[i] - polyLine[i-1]).sqrMagnitude;
			}else{
           		sum += (polyLine[i] - polyLine[i-1]).magnitude;
			}
        }
        
		return sum;
	}
	/// <summary>
	/// Если ломаная имеет вертикальные участки пути с явно выраженным максимумом
	/// y-координаты и начала и конца, то эта функция превратит эти максимумы
	/// в минимумы
	/// Вычисляем первый горизонтальный участок пути, от первой вершины до
	/// того момента когда y-координата начнет меняться. У каждой вершины на этом
	/// горизонтальном отрезке считаем коэффициент k = |y-y0|/|x-x0|
	/// Выбираем максимальный по этому коэффициенту k и считаем, что это
	/// обрезанный вертикальный участок пути.
	/// Теперь тиражируем этот участок пути по всем вершинам, координаты x которых
	/// находятся между концевыми точками найденого участка пути
	/// </summary>
	public static void PolyLineRemoveYHoles(Vector3[] polyline)
	{
		if(polyline == null)
		{
			throw new ArgumentNullException("polyline");
		}
	
		if(polyline.Length < 2)
		{
			return;
		}
		
		float[] left = new float[polyline.Length];
		
		// left[i] is the ground (xz) distance along the polyline to vertex i. y is dropped so that
		// slopes are rise over ground distance.
		left[0] = 0f;
		for(int i = 1; i < left.Length; ++i)
		{
			Vector3 v = polyline[i] - polyline[i-1];
			v.y = 0f;
			left[i] = left[i-1] + v.magnitude;
		}
		
		for(int i = 0; i < polyline.Length-1; ++i)
		{
			int first = i;
			
			float yDiff = polyline[first+1].y - polyline[first].y;
			float tanB = yDiff / (left[first+1] - left[first]);
			float maxTanB = tanB;
			int last = first;
			// Finds the later vertex with the steepest slope as seen from vertex first. When that
			// slope beats the first segment's, the vertices between are lifted onto the chord.
			for(int j = first+1; j < polyline.Length; ++j)
			{
				yDiff = polyline[j].y - polyline[first].y;
				float tmpTanB = yDiff / (left[j] - left[first]);
				if(tmpTanB > maxTanB)
				{
					maxTanB = tmpTanB;
					last = j;
				}
			}

			if(last > first && tanB < maxTanB)
			{
				float firstY = polyline[first].y;
				float lastY = polyline[last].y;
				float len = left[last] - left[first];
				for(int k = first+1; k < last; ++k)
				{
					float offset = (left[k] - left[first])/len;
					// Example: heights 0, -1, 2 at ground distances 0, 1, 2. The chord slope of 1
					// beats -1, so the middle height becomes 1.
					polyline[k].y = firstY*(1f - offset) + lastY*offset;
				}
				// The loop's ++i resumes at last, so the next search starts from the chord's end.
				i = last-1;
			}
		}
	}
	#endregion
	
	#region Line-Sphere Intersection
	/// <summary>
	/// Intersection of the line through firstPoint and secondPoint with a sphere
	/// </summary>
	/// <returns>
	/// Ray parameters, if t1 &lt;= 1 and t2 &lt;= 1 then there was intersection between line segment and sphere
	/// Example:
	/// first(0, 0, 0), second(3, 1, 5), for t1 == 0.2
	/// Vector3 intersection = first + (second - first)*t1 => (0.6, 0.2, 1)
	/// </returns>
	public static bool LineSphereIntersection(Vector3 sphereCenter, float radius, Vector3 firstPoint, Vector3 secondPoint, out float t1, out float t2)
	{		
		float x1 = firstPoint.x, 
				y1 = firstPoint.y, 
				z1 = firstPoint.z;
		
		float x2 = secondPoint.x,
				y2 = secondPoint.y,
				z2 = secondPoint.z;
		
		//Obtener valores de la esfera
		float cx = sphereCenter.x,
				cy = sphereCenter.y,
				cz = sphereCenter.z;

		//Calcular términos de la cuadrática
		float diffx = x2-x1,
				diffy = y2-y1,
				diffz = z2-z1;
		
		// Quadratic a t² + b t + c = 0 for |first + t·(second − first) − center|² = radius², where
		// c is |first − center|² − radius² written out. firstPoint and secondPoint must differ or
		// a is zero.
		float a = diffx * diffx + diffy * diffy + diffz * diffz;
		float b = 2f * diffx * (x1 - cx) + 2f * diffy * (y1 - cy) + 2f * diffz * (z1 - cz);
		float c = cx * cx + cy * cy + cz * cz +
	                  x1 * x1 + y1 * y1 + z1 * z1 -
	                  2f * (cx * x1 + cy * y1 + cz * z1) -
	                  radius * radius;
		
		//Calcular discriminante
		float d = b * b - 4f * a * c;
		
		//Sin intersección
		if (d < 0f)
		{
			t1 = 0;
			t2 = 0;
			return false;
		}

		//Calcular normal del discriminante, primera y segunda intersección
		float normalDiscriminante = Mathf.Sqrt(d);
		// a is positive, so t1 <= t2, and a tangent line gives t1 == t2. t is measured in units of
		// the first→second span, and true is returned even when both values lie outside [0, 1].
		t1 = (-b - normalDiscriminante) / (2f * a);
		t2 = (-b + normalDiscriminante) / (2f * a);
		
		//Hubo intersección
		return true;
	}
	
	/// <summary>
	/// Находит точку пересечения сферы и из вектором, ближайшую к его началу
	/// </summary>
	public static bool ClosestVectorSphereIntersection(Vector3 sphereCenter, float radius, Vector3 vectOrigin, Vector3 vect, out Vector3 closestIntersection)
	{
		float t1, t2;
		
		if (!LineSphereIntersection(sphereCenter, radius, vectOrigin, vectOrigin + vect, out t1, out t2))
		{
			closestIntersection = Vector3.zero;
			return false;
		}
		
		// Only hits between vectOrigin and vectOrigin + vect count. From inside the sphere t1 is
		// negative, so the exit point t2 is used.
		bool t1Intersects = t1 >= 0f && t1 <= 1f;
		bool t2Intersects = t2 >= 0f && t2 <= 1f;
		
		if (!t1Intersects && !t2Intersects)
		{
			closestIntersection = Vector3.zero;
			return false;
		} else {
			// вычисляем ближайшую точку пересечения на векторе
			float ti = 0;
			
			if (t1Intersects && t2Intersects)
			{
				ti = Mathf.Min (t1, t2);
			} else if (t1Intersects) {
				// Mathf.Min with a single argument returns it unchanged.
				ti = Mathf.Min (t1);
			} else if (t2Intersects) {
				ti = Mathf.Min (t2);
			}
			
			closestIntersection = vectOrigin + vect * ti;
			
			return true;
		}
	}
	#endregion
}
