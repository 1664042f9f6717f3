/*
 * Drives a Locomotion along a path that a Pathfinding Seeker computes from MovingObject to Target.
 * Update counts down a repath timer and asks the Seeker for a new path each time it expires. The
 * asynchronous result arrives in OnPathCalculated, which stores it in a FollowPathState. Each
 * Update then picks the current waypoint from that state and passes it to Locomotion.SetTarget,
 * with the path's last point as the final destination.
 */
using UnityEngine;
using Pathfinding;

public class FollowPath
{
	public FollowPath(Seeker seeker, Locomotion locomotion, IVector3 movingObject)
	{
		RepathingTime = 1.0f;

		if (seeker == null)
			throw new System.ArgumentNullException("seeker");
		if (movingObject == null)
			throw new System.ArgumentNullException("movingObject");

		// A random start phase in [0, RepathingTime) spreads the first repath of many followers
		// over different frames.
		timeToRepath = Random.value * RepathingTime;
		this.Seeker = seeker;
		this.Locomotion = locomotion;
		this.MovingObject = movingObject;
	}

	public IFollowPathState FollowPathState
	{
		get { return followPathState; }
	}

	public IVector3 Target
	{
		get;
		protected set;
	}

	public IVector3 MovingObject
	{
		get;
		protected set;
	}

	public Seeker Seeker
	{
		get;
		protected set;
	}

	public Locomotion Locomotion
	{
		get;
		protected set;
	}

	public float RepathingTime
	{
		get;
		set;
	}

	public void SetTarget(IVector3 newTarget)
	{
		Target = newTarget;
		// Clearing the state first stops FollowPathUpdate from steering along the old path until a
		// new one arrives; a null target leaves the follower with no path.
		followPathState.Reset();

		if (newTarget != null)
			Repath();
	}

	public void Update(float dTime)
	{
		timeToRepath -= dTime;

		if (timeToRepath < 0.0f)
		{
			// The timer restarts even when Repath returns without starting a path, so a busy
			// Seeker delays the next attempt by a full interval.
			timeToRepath = RepathingTime;
			Repath();
		}

		FollowPathUpdate();
	}

	private void FollowPathUpdate()
	{
		if (!followPathState.PathCalculated)
			return;
		if (MovingObject == null || !MovingObject.IsAvailable)
			return;
		if (followPathState.CurrentWaypointIndex < 0)
			return;

		float targetDistanceSqr = Locomotion.LocomotionData.TargetDistanceError * Locomotion.LocomotionData.TargetDistanceError;
		float waypointDistanceSqr = Locomotion.LocomotionData.WaypointDistanceError * Locomotion.LocomotionData.WaypointDistanceError;

		int wpIndex = followPathState.CurrentWaypointIndex;
		Vector3[] vectorPath = followPathState.VectorPath;
		Vector3 mObjVec = MovingObject.Vector3;

		//move current waypoint index to the one closest to the moving body
		wpIndex = GetFirstClossestIndexOnPathToPoint(mObjVec, vectorPath, wpIndex, vectorPath.Length);
		// Waypoints are compared at the mover's height so only horizontal distance counts.
		Vector3 wpVec = vectorPath[wpIndex];
		wpVec.y = mObjVec.y;

		int lastWpIndex = vectorPath.Length - 1;

		float currentWpVecSqrMagnitude = (wpVec - mObjVec).sqrMagnitude;
		// Skips every waypoint already within WaypointDistanceError. On reaching the last index,
		// the distance tested is still the one to the waypoint before it. If that distance is
		// within TargetDistanceError the path ends; otherwise the index steps back so the mover
		// heads for the second-to-last point.
		while (currentWpVecSqrMagnitude < waypointDistanceSqr)
		{
			wpIndex++;
			if (wpIndex >= lastWpIndex)
			{
				if (currentWpVecSqrMagnitude < targetDistanceSqr)
				{
					EndOfPathReached();
					return;
				}
				else
					wpIndex--;
				break;
			}

			wpVec = vectorPath[wpIndex];
			wpVec.y = mObjVec.y;
			currentWpVecSqrMagnitude = (wpVec - mObjVec).sqrMagnitude;
		}

		IVector3 wp = new Vector3Wrapper( vectorPath[wpIndex] );
		IVector3 tp = null;
		if (vectorPath.Length > 0)
			tp = new Vector3Wrapper(vectorPath[ vectorPath.Length - 1 ]);
		Locomotion.SetTarget(wp, tp);

		followPathState.CurrentWaypointIndex = wpIndex;
		followPathState.EndOfPathReached = false;
	}

	void EndOfPathReached()
	{
		followPathState.CurrentWaypointIndex = followPathState.VectorPath.Length - 1;
		followPathState.EndOfPathReached = true;
		if (followPathState.PathCalculated && followPathState.VectorPath.Length > 0)
		{
			IVector3 lastPoint = new Vector3Wrapper(followPathState.VectorPath[followPathState.VectorPath.Length - 1]);
			Locomotion.SetTarget(lastPoint, lastPoint);
		}
	}

	bool IsTargetDirectionAvailable()
	{
		return Target.IsAvailable & MovingObject.IsAvailable;
	}

	Vector3 GetTargetDir()
	{
		return MovingObject.Vector3 + (Target.Vector3 - MovingObject.Vector3).normalized * Locomotion.LocomotionData.TargetDistanceError;	
	}

	void Repath()
	{
		if (Target == null || !Target.IsAvailable ||
			MovingObject == null || !MovingObject.IsAvailable ||
			!Seeker.IsDone())
			return;

		Seeker.StartPath(MovingObject.Vector3, Target.Vector3, OnPathCalculated);
	}

	/// <summary>
	/// Seeker callback: the result is dropped and the state reset if either endpoint has become
	/// unavailable meanwhile or the path has an error.
	/// </summary>
	void OnPathCalculated(Path path)
	{
		if (Target == null || !Target.IsAvailable || MovingObject == null || !MovingObject.IsAvailable)
		{
			followPathState.Reset();
			return;
		}

		if (path.error)
		{
			followPathState.Reset();
			return;
		}

		followPathState.BeginNewState(path.vectorPath.ToArray());
		followPathState.CurrentWaypointIndex = GetFirstClossestIndexOnPathToPoint(MovingObject.Vector3,
			followPathState.VectorPath, 0, followPathState.VectorPath.Length);
		ABPath abPath = path as ABPath;
		if (abPath.vectorPath != null && abPath.vectorPath.Count > 0)
		{
			// True when the path's last point matches the requested end point exactly on X and Z,
			// ignoring height.
			followPathState.IsExactDestinationReachable = Vector3.zero ==
				Vector3.Scale(new Vector3(1, 0, 1), abPath.vectorPath.Last() - abPath.originalEndPoint);
		}
		else
		{
			followPathState.IsExactDestinationReachable = false;
		}
	}

	/// <summary>
	/// Walks forward from startIndex while the distance to probe keeps strictly falling, and
	/// returns the last index before it stops falling; distances 9, 4, 1, 4 from index 0 give 2.
	/// maxCheckCount caps the steps, and 0 returns startIndex unchanged.
	/// </summary>
	int GetFirstClossestIndexOnPathToPoint(Vector3 probe, Vector3[] vects, int startIndex, int maxCheckCount)
	{
		if (startIndex >= vects.Length)
			return -1;
		if (maxCheckCount == 0)
			return startIndex;

		float sqrDist = (probe - vects[startIndex]).sqrMagnitude;
		for (int i = startIndex + 1; i < vects.Length; i++)
		{
			float sqrDist2 = (probe - vects[i]).sqrMagnitude;
			if (sqrDist2 >= sqrDist)
			{
				return i - 1;
			}
			sqrDist = sqrDist2;

			maxCheckCount--;
			if (maxCheckCount <= 0)
			{
				return i;
			}
		}

		return vects.Length - 1;
	}

	float timeToRepath;
	bool targetChanged;
	FollowPathState followPathState = new FollowPathState();
}

public class FollowPathState : IFollowPathState
{
	public FollowPathState()
	{
		// TotalPathLength wraps CalculatePathLength over the current VectorPath; BeginNewState and
		// Reset mark it dirty whenever the path changes.
		TotalPathLength = new LazyValue<float>(() => { return MovementUtils.CalculatePathLength(VectorPath); });
	}

	public bool PathCalculated
	{
		get { return VectorPath != null; }
	}

	public int CurrentWaypointIndex
	{
		get;
		set;
	}

	public Vector3[] VectorPath
	{
		get;
		protected set;
	}

	public LazyValue<float> TotalPathLength
	{
		get;
		protected set;
	}

	public bool IsLastPointAvailable()
	{
		return VectorPath != null && VectorPath.Length > 0;
	}
	public Vector3 LastPoint()
	{
		if (VectorPath == null || VectorPath.Length == 0)
			throw new GameException("VectorPath==null || VectorPath.Length==0");
		return VectorPath[VectorPath.Length-1];
	}

	public bool EndOfPathReached
	{
		get;
		set;
	}

	public bool IsExactDestinationReachable
	{
		get;
		set;
	}

	public void BeginNewState(Vector3[] newVectorPath)
	{
		if (newVectorPath == null)
			throw new System.ArgumentNullException("newVectorPath");

		TotalPathLength.IsDirty = true;
		VectorPath = newVectorPath;
		CurrentWaypointIndex = 0;
		EndOfPathReached = false;
		IsExactDestinationReachable = false;
	}

	/// <summary>
	/// Index -1 with a null path makes FollowPathUpdate return early, and EndOfPathReached is
	/// reported as true.
	/// </summary>
	public void Reset()
	{
		TotalPathLength.IsDirty = true;
		CurrentWaypointIndex = -1;
		VectorPath = null;
		EndOfPathReached = true;
		IsExactDestinationReachable = false;
	}
}
