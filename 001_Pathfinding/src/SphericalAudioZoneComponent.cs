/*
 * Spherical audio zone around the object's world position. Influence is 1 within radius *
 * perfectInfluenceRadiusRatio, falls linearly to 0 at radius and is 0 beyond. Unlike the ellipsoid
 * zone, it ignores the object's rotation and scale. OnAwake registers the component as its own
 * AudioZone.
 */
using UnityEngine;

public class SphericalAudioZoneComponent : IAudioZoneComponent, IAudioZone
{
	public float radius;
	public float perfectInfluenceRadiusRatio;

	public float PerfectInfluenceRadius
	{
		get
		{
			return radius * perfectInfluenceRadiusRatio;
		}
	}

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
		float magnitude = (Transform.position - position).magnitude;
		float perfectInfluenceRadius = PerfectInfluenceRadius;
		// The test uses >=, so a point exactly on the outer radius gives 0.
		if (magnitude >= radius)
		{
			return 0f;
		}
		if (perfectInfluenceRadius > magnitude)
		{
			return 1f;
		}
		// For example, radius 10 and ratio 0.5 put the core at 5, and a distance of 7.5 gives
		// (10-7.5)/(10-5) = 0.5.
		return (radius - magnitude) / (radius - perfectInfluenceRadius);
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere(base.transform.position, PerfectInfluenceRadius);
		Gizmos.DrawWireSphere(base.transform.position, radius);
	}
}
