/*
 * Defines a box-shaped zone centred on the object's position, whose extent is the size field
 * multiplied by the world scale. It answers containment tests, yields uniform random points
 * inside, and draws its outline in the editor. The box follows world axes, so the object's
 * rotation is not applied.
 */
using UnityEngine;

public class BoxZoneComponent : IZoneComponent, IZone
{
	public Vector3 size = Vector3.one;

	protected sealed override void OnAwake()
	{
		Zone = this;

		base.OnAwake();
	}
	
	private Vector3 GetRealSize()
	{
		return Vector3.Scale(size, Transform.lossyScale);
	}

	/// <summary>
	/// Bounds are inclusive. Example: a centre x of 10, size.x of 2 and lossy scale of 3 give a
	/// real width of 6, so any x from 7 to 13 passes.
	/// </summary>
	public bool IsInside(UnityEngine.Vector3 point)
	{
		var position = Transform.position;
		var realSize = GetRealSize();

		if(position.x + realSize.x *0.5f < point.x ||
			position.x - realSize.x * 0.5f > point.x)
		{
			return false;
		}

		if (position.y + realSize.y * 0.5f < point.y ||
			position.y - realSize.y * 0.5f > point.y)
		{
			return false;
		}

		if (position.z + realSize.z * 0.5f < point.z ||
			position.z - realSize.z * 0.5f > point.z)
		{
			return false;
		}

		return true;
	}

	public UnityEngine.Vector3 GetRandomPoint()
	{
		// Random.value*2-1 spans -1 to 1, so each offset reaches half the real size on either side
		// of the centre.
		var realSize = GetRealSize();

		//Get random point in cuboid
		float randomXPoint = (UnityEngine.Random.value * 2 - 1) * realSize.x * 0.5f;
		float randomYPoint = (UnityEngine.Random.value * 2 - 1) * realSize.y * 0.5f;
		float randomZPoint = (UnityEngine.Random.value * 2 - 1) * realSize.z * 0.5f;

		return (Transform.position + new Vector3(randomXPoint, randomYPoint, randomZPoint));
	}

	/// <summary>
	/// Reads transform directly, because the cached Transform is only assigned in Awake.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		var realSize = GetRealSize();
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(transform.position, realSize);
	}
}
