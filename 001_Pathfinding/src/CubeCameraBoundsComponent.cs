/*
 * Axis-aligned box bounds centred on the transform position, with size as full edge lengths;
 * rotation and scale are not used. With outside false the camera is kept within the box, and with
 * outside true it is kept out of it. Trimming shortens the shift along its own direction, while
 * proper positioning clamps each axis separately. The top and bottom queries return face heights,
 * or infinities where there is no limit.
 */
using UnityEngine;

public class CubeCameraBoundsComponent : ICameraBoundsComponent
{
	public Vector3 size = new Vector3(100.0f, 100.0f, 100.0f);
	public bool outside = false;
	
	public override bool Outside
	{
		get
		{
			return outside;
		}
		protected set
		{
			outside = value;
		}
	}
	
	protected override Vector3 OnGetTrimmedPosition(Vector3 oldPosition, Vector3 shift, out bool positionTrimmed)
	{
		var center = Transform.position;
		var position = oldPosition + shift;
		positionTrimmed = false;
		if (!IsInBounds(position))
		{
			positionTrimmed = true;
			// ratio is the fraction of shift allowed before reaching a face. Example: center x 0,
			// size.x 100, old x 40, shift x 20 gives new x 60, past the face at 50, so ratio =
			// (50-40)/20 = 0.5 and the camera stops at x 50.
			var ratio = 1.0f;
			
			if (!Outside)
			{
				// Mathf.Min keeps the smallest ratio over every matching axis.
				if (shift.x != 0.0f && position.x > center.x + size.x * 0.5f)
					ratio = Mathf.Min(ratio, (center.x + size.x * 0.5f - oldPosition.x) / shift.x);
				if (shift.x != 0.0f && position.x < center.x - size.x * 0.5f)
					ratio = Mathf.Min(ratio, (center.x - size.x * 0.5f - oldPosition.x) / shift.x);
				
				if (shift.y != 0.0f && position.y > center.y + size.y * 0.5f)
					ratio = Mathf.Min(ratio, (center.y + size.y * 0.5f - oldPosition.y) / shift.y);
				if (shift.y != 0.0f && position.y < center.y - size.y * 0.5f)
					ratio = Mathf.Min(ratio, (center.y - size.y * 0.5f - oldPosition.y) / shift.y);
				
				if (shift.z != 0.0f && position.z > center.z + size.z * 0.5f)
					ratio = Mathf.Min(ratio, (center.z + size.z * 0.5f - oldPosition.z) / shift.z);
				if (shift.z != 0.0f && position.z < center.z - size.z * 0.5f)
					ratio = Mathf.Min(ratio, (center.z - size.z * 0.5f - oldPosition.z) / shift.z);
			}
			else
			{
				// The camera meets the box at the last face plane it crosses, so the largest ratio
				// is kept.
				ratio = 0.0f;
				// Only faces crossed from outside to inside count. Example: old x 60, shift x -20,
				// face at 50 gives (50-60)/-20 = 0.5. If oldPosition is strictly inside on every
				// axis, nothing matches, ratio stays 0 and the camera does not move.
				if (shift.x != 0.0f && oldPosition.x >= center.x + size.x * 0.5f && position.x < center.x + size.x * 0.5f)
					ratio = Mathf.Max(ratio, (center.x + size.x * 0.5f - oldPosition.x) / shift.x);
				if (shift.x != 0.0f && oldPosition.x <= center.x - size.x * 0.5f && position.x > center.x - size.x * 0.5f)
					ratio = Mathf.Max(ratio, (center.x - size.x * 0.5f - oldPosition.x) / shift.x);
				
				if (shift.y != 0.0f && oldPosition.y >= center.y + size.y * 0.5f && position.y < center.y + size.y * 0.5f)
					ratio = Mathf.Max(ratio, (center.y + size.y * 0.5f - oldPosition.y) / shift.y);
				if (shift.y != 0.0f && oldPosition.y <= center.y - size.y * 0.5f && position.y > center.y - size.y * 0.5f)
					ratio = Mathf.Max(ratio, (center.y - size.y * 0.5f - oldPosition.y) / shift.y);
				
				if (shift.z != 0.0f && oldPosition.z >= center.z + size.z * 0.5f && position.z < center.z + size.z * 0.5f)
					ratio = Mathf.Max(ratio, (center.z + size.z * 0.5f - oldPosition.z) / shift.z);
				if (shift.z != 0.0f && oldPosition.z <= center.z - size.z * 0.5f && position.z > center.z - size.z * 0.5f)
					ratio = Mathf.Max(ratio, (center.z - size.z * 0.5f - oldPosition.z) / shift.z);
			}
			position = oldPosition + shift * ratio;
		}

		return position;
	}

	protected override Vector3 OnGetProperPosition(Vector3 oldPosition, Vector3 shift, out bool positionModified)
	{
		var center = Transform.position;
		var position = oldPosition + shift;
		positionModified = false;
		if (!IsInBounds(position))
		{
			positionModified = true;
			
			if (!Outside)
			{
				// Each axis is clamped into center ± size/2, so an axis that is out of range lands
				// on the face and the other axes keep the move.
				position.x = Mathf.Min(center.x + size.x * 0.5f, position.x);
				position.x = Mathf.Max(center.x - size.x * 0.5f, position.x);
				
				position.y = Mathf.Min(center.y + size.y * 0.5f, position.y);
				position.y = Mathf.Max(center.y - size.y * 0.5f, position.y);

				position.z = Mathf.Min(center.z + size.z * 0.5f, position.z);
				position.z = Mathf.Max(center.z - size.z * 0.5f, position.z);
			}
			else
			{
				// x
				if (oldPosition.x >= center.x + size.x * 0.5f)
					position.x = Mathf.Max(center.x + size.x * 0.5f, position.x);
				
				// An axis is pushed back only toward the side that oldPosition started on; an axis
				// that began between the faces keeps its new value.
				if (oldPosition.x <= center.x - size.x * 0.5f)
					position.x = Mathf.Min(center.x - size.x * 0.5f, position.x);

				// y
				if (oldPosition.y >= center.y + size.y * 0.5f)
					position.y = Mathf.Max(center.y + size.y * 0.5f, position.y);
				
				if (oldPosition.y <= center.y - size.y * 0.5f)
					position.y = Mathf.Min(center.y - size.y * 0.5f, position.y);

				// z
				if (oldPosition.z >= center.z + size.z * 0.5f)
					position.z = Mathf.Max(center.z + size.z * 0.5f, position.z);
				
				if (oldPosition.z <= center.z - size.z * 0.5f)
					position.z = Mathf.Min(center.z - size.z * 0.5f, position.z);
			}
		}
		
		return position;
	}

	protected override Vector3 OnGetTopAtPoint(Vector3 position)
	{
		var center = Transform.position;
		
		// For an outside box, the base GetBottomAtPoint calls this method. A point at or below the
		// bottom face gets that face, unless x or z is outside the footprint; any higher point
		// gets positive infinity.
		if (Outside)
		{
			if (position.y > center.y - size.y * 0.5f)
			{
				position.y = float.PositiveInfinity;
			}
			else
			{
				position.y = center.y - size.y * 0.5f;
				
				if ((position.x > center.x + size.x * 0.5f) || (position.x < center.x - size.x * 0.5f))
					position.y = float.PositiveInfinity;
				
				if ((position.z > center.z + size.z * 0.5f) || (position.z < center.z - size.z * 0.5f))
					position.y = float.PositiveInfinity;
			}
		}
		else
		{
			// For an inside box, the top face height is returned for any x and z.
			position.y = center.y + size.y * 0.5f;
		}
		
		return position;
	}
	
	protected override Vector3 OnGetBottomAtPoint(Vector3 position)
	{
		var center = Transform.position;
		
		// For an outside box, this serves the base GetTopAtPoint: points on or above the top face
		// get that face and lower points get negative infinity, with no footprint check.
		if (Outside)
		{
			if (position.y < center.y + size.y * 0.5f)
			{
				position.y = float.NegativeInfinity;
			}
			else
			{
				position.y = center.y + size.y * 0.5f;
			}
		}
		else
		{
			position.y = center.y - size.y * 0.5f;
			
			if ((position.x > center.x + size.x * 0.5f) || (position.x < center.x - size.x * 0.5f))
				position.y = float.NegativeInfinity;
			
			if ((position.z > center.z + size.z * 0.5f) || (position.z < center.z - size.z * 0.5f))
				position.y = float.NegativeInfinity;
		}
		
		return position;
	}

	protected override bool OnIsInBounds(Vector3 position)
	{
		var center = Transform.position;
		
		// Inside mode counts the faces as in bounds, and outside mode rejects only points strictly
		// inside on all three axes, so a point on a face passes in both modes.
		if (!Outside)
		{
			if (center.x + size.x * 0.5f < position.x || center.x - size.x * 0.5f > position.x)
				return false;
			if (center.y + size.y * 0.5f < position.y || center.y - size.y * 0.5f > position.y)
				return false;
			if (center.z + size.z * 0.5f < position.z || center.z - size.z * 0.5f > position.z)
				return false;
		}
		else
		{
			if (center.x + size.x * 0.5f > position.x && center.x - size.x * 0.5f < position.x &&
			    center.y + size.y * 0.5f > position.y && center.y - size.y * 0.5f < position.y &&
			    center.z + size.z * 0.5f > position.z && center.z - size.z * 0.5f < position.z)
				return false;
		}
		
		return true;
	}
	
	private void OnDrawGizmosSelected()
	{
		// Magenta marks an outside box and red an inside one.
		Gizmos.color = outside ? Color.magenta : Color.red;
		Gizmos.DrawWireCube(transform.position, size);
	}
}
