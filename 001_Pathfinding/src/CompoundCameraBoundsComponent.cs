/*
 * Combines several camera bounds volumes into one. Inside volumes act as a union: a move is kept
 * unchanged when any of them accepts it, and otherwise the corrected position closest to the start
 * wins. Outside volumes are then applied to the shift that survived. A point counts as in bounds
 * only when every available outside volume agrees. Membership is fixed in OnAwake.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompoundCameraBoundsComponent : ICameraBoundsComponent
{
	public ICameraBoundsComponent[] cameraBoundsCollection;
	
	public bool addThisObjectChildrenCameraBounds = true;

	private List<ICameraBoundsComponent> OutsideBounds { get; set; }
	private List<ICameraBoundsComponent> InsideBounds { get; set; }

	protected override void OnAwake()
	{
		base.OnAwake();
		
		InsideBounds = new List<ICameraBoundsComponent>();
		OutsideBounds = new List<ICameraBoundsComponent>();
		
		// Adds every bounds component found below each direct child to the inspector list, then
		// drops duplicates through a HashSet, so the array order need not follow the inspector
		// order.
		if (addThisObjectChildrenCameraBounds)
		{
			var cameraBounds = new List<ICameraBoundsComponent>(cameraBoundsCollection);
			foreach(Transform child in transform)
			{
				cameraBounds.AddRange(ObjectUtils.FindComponentsDown<ICameraBoundsComponent>(child));
			}
			
			var cameraBoundsHash = new HashSet<ICameraBoundsComponent>(cameraBounds);
			cameraBoundsCollection = new ICameraBoundsComponent[cameraBoundsHash.Count];
			cameraBoundsHash.CopyTo(cameraBoundsCollection);
		}
		
		// Each member is sorted once, here; changing its Outside flag later does not move it
		// between the lists.
		foreach (var cameraBounds in cameraBoundsCollection)
		{
			if (cameraBounds.Outside)
				OutsideBounds.Add(cameraBounds);
			else
				InsideBounds.Add(cameraBounds);
		}
	}

	protected override Vector3 OnGetTrimmedPosition(Vector3 oldPosition, Vector3 shift, out bool positionTrimmed)
	{
		positionTrimmed = true;
		
		var minDistance = float.PositiveInfinity;
		var result = oldPosition + shift;
		
		foreach (var bounds in InsideBounds)
		{
			if (bounds == null || !bounds.IsBoundsComponentAvailable())
				continue;
			
			var trimmed = false;
			var position = bounds.GetTrimmedPosition(oldPosition, shift, out trimmed);
			
			// An untrimmed answer means the move stays inside this volume, so that position is
			// taken and the search stops.
			if (!trimmed)
			{
				positionTrimmed = false;
				result = position;
				break;
			}
			
			// Otherwise the trimmed position nearest oldPosition is kept; because of <=, a later
			// volume wins a tie.
			if ((position - oldPosition).sqrMagnitude <= minDistance)
			{
				minDistance = (position - oldPosition).sqrMagnitude;
				result = position;
			}
		}
		
		// Outside volumes see only the shift left after the inside stage. After an early break,
		// minDistance can still be infinite, so the first available outside volume then sets the
		// result.
		var trimmedShift = result - oldPosition;
		
		foreach (var bounds in OutsideBounds)
		{
			if (bounds == null || !bounds.IsBoundsComponentAvailable())
				continue;

			var trimmed = false;
			var position = bounds.GetProperPosition(oldPosition, trimmedShift, out trimmed);
			
			if ((position - oldPosition).sqrMagnitude <= minDistance)
			{
				minDistance = (position - oldPosition).sqrMagnitude;
				result = position;
			}
		}

		return result;
	}

	protected override Vector3 OnGetProperPosition(Vector3 oldPosition, Vector3 shift, out bool positionModified)
	{
		positionModified = true;
		
		var minDistance = float.PositiveInfinity;
		var result = oldPosition + shift;
		
		foreach (var bounds in InsideBounds)
		{
			if (bounds == null || !bounds.IsBoundsComponentAvailable())
				continue;
			
			var modified = false;
			var position = bounds.GetProperPosition(oldPosition, shift, out modified);
			
			if (!modified)
			{
				positionModified = false;
				result = position;
				break;
			}
			
			if ((position - oldPosition).sqrMagnitude <= minDistance)
			{
				minDistance = (position - oldPosition).sqrMagnitude;
				result = position;
			}
		}
	
		var trimmedShift = result - oldPosition;
		
		foreach (var bounds in OutsideBounds)
		{
			if (bounds == null || !bounds.IsBoundsComponentAvailable())
				continue;

			var modified = false;
			var position = bounds.GetProperPosition(oldPosition, trimmedShift, out modified);
			
			if ((position - oldPosition).sqrMagnitude <= minDistance)
			{
				minDistance = (position - oldPosition).sqrMagnitude;
				result = position;
			}
		}

		return result;
	}

	protected override Vector3 OnGetBottomAtPoint(Vector3 position)
	{
		// The lowest bottom among available inside volumes wins, e.g. bottoms at y 2 and -5 give
		// -5. With none available, the result is float.MinValue on every axis.
		var result = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		var hasResult = false;
		
		for (var i = 0; i < InsideBounds.Count; ++i)
		{
			if (InsideBounds[i] == null || !InsideBounds[i].IsBoundsComponentAvailable())
				continue;
			
			var bottom = InsideBounds[i].GetBottomAtPoint(position);
			if (bottom.y < result.y)
			{
				result = bottom;
				hasResult = true;
			}
		}
		
		if (!hasResult)
			result = new Vector3(float.MinValue, float.MinValue, float.MinValue);

		return result;
	}

	protected override Vector3 OnGetTopAtPoint(Vector3 position)
	{
		// This mirrors the bottom search: the highest top wins, and float.MaxValue is returned
		// when no inside volume is available.
		var result = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		var hasResult = false;
		
		for (var i = 0; i < InsideBounds.Count; ++i)
		{
			if (InsideBounds[i] == null || !InsideBounds[i].IsBoundsComponentAvailable())
				continue;
			
			var top = InsideBounds[i].GetTopAtPoint(position);
			if (top.y > result.y)
			{
				result = top;
				hasResult = true;
			}
		}
		
		if (!hasResult)
			result = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		
		return result;
	}

	protected override bool OnIsInBounds(Vector3 position)
	{
		// With no available inside volume the flag stays true, so only outside volumes are
		// checked; otherwise the point must lie in at least one inside volume.
		var isInsideBounds = true;
		
		foreach (var bounds in InsideBounds)
		{
			if (bounds == null || !bounds.IsBoundsComponentAvailable())
				continue;

			isInsideBounds = false;
			break;
		}
		
		foreach (var bounds in InsideBounds)
		{
			if (bounds == null || !bounds.IsBoundsComponentAvailable())
				continue;
			
			if (bounds.IsInBounds(position))
			{
				isInsideBounds = true;
				break;
			}
		}
		
		var isOutsideBounds = true;
		
		foreach (var bounds in OutsideBounds)
		{
			if (bounds == null || !bounds.IsBoundsComponentAvailable())
				continue;
			
			if (!bounds.IsInBounds(position))
			{
				isOutsideBounds = false;
				break;
			}
		}

		return isInsideBounds && isOutsideBounds;
	}
}
