using UnityEngine;

/// <summary>
/// Base class for camera bounds volumes. Public calls go through the On* overrides, and Outside
/// inverts the volume so the camera is kept out of it.
/// </summary>
public abstract class ICameraBoundsComponent : MonoBehaviour 
{
	public virtual bool Outside { get; protected set; }
	
	protected Transform Transform { get; private set; }
	
	/// <summary>
	/// Awake is private, so subclasses hook in through OnAwake. Transform is set before OnAwake
	/// runs.
	/// </summary>
	private void Awake()
	{
		Transform = transform;
		OnAwake();
	}
	
	protected virtual void OnAwake()
	{
		
	}

	/// <summary>
	/// Returns trimmed position with provided oldPosition and shift.
	/// Warning: Does not validate whether oldPosition is inbounds.
	/// </summary>
	/// <param name="oldPosition">Old position.</param>
	/// <param name="shift">Shift.</param>
	public Vector3 GetTrimmedPosition(Vector3 oldPosition, Vector3 shift)
	{
		var t = false;
		return GetTrimmedPosition(oldPosition, shift, out t);
	}
	
	/// <summary>
	/// Returns trimmed position with provided oldPosition and shift.
	/// </summary>
	/// <param name="oldPosition">Old position.</param>
	/// <param name="shift">Shift.</param>
	public Vector3 GetTrimmedPosition(Vector3 oldPosition, Vector3 shift, out bool positionTrimmed)
	{
		return OnGetTrimmedPosition(oldPosition, shift, out positionTrimmed);
	}

	/// <summary>
	/// Returns corrected position with provided oldPosition and shift.
	/// </summary>
	/// <param name="oldPosition">Old position.</param>
	/// <param name="shift">Shift.</param>
	public Vector3 GetProperPosition(Vector3 oldPosition, Vector3 shift)
	{
		var t = false;
		return GetProperPosition(oldPosition, shift, out t);
	}
	
	/// <summary>
	/// Returns corrected position with provided oldPosition and shift.
	/// </summary>
	/// <param name="oldPosition">Old position.</param>
	/// <param name="shift">Shift.</param>
	public Vector3 GetProperPosition(Vector3 oldPosition, Vector3 shift, out bool positionModified)
	{
		return OnGetProperPosition(oldPosition, shift, out positionModified);
	}

	/// <summary>
	/// Gets the top at point. For outside bounds the bottom of the volume is used,
	/// with y set to positive infinity when the position lies above it.
	/// </summary>
	/// <returns>The top at point. A y of positive infinity means that there is no top above the position.</returns>
	/// <param name="position">Position.</param>
	public Vector3 GetTopAtPoint(Vector3 position)
	{
		// When Outside is set, the top and bottom swap: the ceiling above a point is the volume's
		// underside.
		if (Outside)
		{
			var res = OnGetBottomAtPoint(position);
			
			// A point already above the underside has no ceiling from this volume.
			if (position.y > res.y)
				res.y = float.PositiveInfinity;
			
			return res;
		}
		
		return OnGetTopAtPoint(position);
	}

	/// <summary>
	/// Gets the bottom at point. For outside bounds the top of the volume is used,
	/// with y set to negative infinity when the position lies below it.
	/// </summary>
	/// <returns>The bottom at point. A y of negative infinity means that there is no bottom below the position.</returns>
	/// <param name="position">Position.</param>
	public Vector3 GetBottomAtPoint(Vector3 position)
	{
		if (Outside)
		{
			var res = OnGetTopAtPoint(position);
			
			// A point below the volume's top has no floor from this volume.
			if (position.y < res.y)
				res.y = float.NegativeInfinity;
			
			return res;
		}
		
		return OnGetBottomAtPoint(position);
	}

	/// <summary>
	/// Determines whether position is in bounds.
	/// </summary>
	/// <returns><c>true</c> if the specified position is in bounds; otherwise, <c>false</c>.</returns>
	/// <param name="position">Position.</param>
	public bool IsInBounds(Vector3 position)
	{
		return OnIsInBounds(position);
	}

	/// <summary>
	/// Disabled or inactive volumes are skipped by every caller in the compound bounds.
	/// </summary>
	public bool IsBoundsComponentAvailable()
	{
		return gameObject.activeInHierarchy && enabled;
	}

	protected abstract Vector3 OnGetTrimmedPosition(Vector3 oldPosition, Vector3 shift, out bool positionTrimmed);
	protected abstract Vector3 OnGetProperPosition(Vector3 oldPosition, Vector3 shift, out bool positionModified);
	protected abstract Vector3 OnGetTopAtPoint(Vector3 position);
	protected abstract Vector3 OnGetBottomAtPoint(Vector3 position);
	protected abstract bool OnIsInBounds(Vector3 position);
}
