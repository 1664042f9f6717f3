/*
 * Base MonoBehaviour for zone components. Awake caches the transform before calling OnAwake, Start
 * forwards to OnStart, and subclasses assign Zone.
 */
using UnityEngine;

public class IZoneComponent:MonoBehaviour
{
	public IZone Zone { get; protected set; }

	protected Transform Transform { get; set; }

	private void Awake()
	{
		Transform = transform;
		OnAwake();
	}

	protected virtual void OnAwake()
	{
	}

	private void Start()
	{
		OnStart();
	}

	protected virtual void OnStart()
	{
	}
}
