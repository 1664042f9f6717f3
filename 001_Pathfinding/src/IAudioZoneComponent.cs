/*
 * Base component that forwards Awake and Start to overridable hooks and exposes the AudioZone that
 * subclasses assign.
 */
using UnityEngine;

public class IAudioZoneComponent : MonoBehaviour
{
	public IAudioZone AudioZone
	{
		get;
		protected set;
	}

	private void Awake()
	{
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
