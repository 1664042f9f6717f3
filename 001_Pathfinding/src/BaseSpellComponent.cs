/*
 * Base lifecycle for spell components. Awake caches the transform and then calls OnAwake. Start
 * calls OnStart, which can instantiate spawnOnStart either at the world origin with no rotation or
 * at this object's pose. Update counts delayTimeBeforeEffect down and calls OnTakeAction once the
 * delay drops below zero.
 */
using UnityEngine;

public class BaseSpellComponent : MonoBehaviour
{
	public	GameObject			spawnOnStart;
	public	bool				spawnOnStartAsFullscreenEffect;
	public	float				delayTimeBeforeEffect;


	protected	bool			IsActionTaken { get;set; }

	protected	GameObject	SpawnedOnStartObject { get;set; }

	protected	Transform		Transform { get;set; }

	private void Awake()
	{
		Transform	= transform;
		OnAwake();
	}

	private void Start()
	{
		OnStart();
	}

	protected virtual void OnAwake()
	{

	}

	protected virtual void OnStart()
	{
		if(spawnOnStart != null)
		{
			Vector3	position	= Vector3.zero;
			Quaternion	rotation	= Quaternion.identity;

			if(spawnOnStartAsFullscreenEffect == false)
			{
				position	= Transform.position;
				rotation	= Transform.rotation;
			}
			SpawnedOnStartObject	= Instantiate(spawnOnStart, position, rotation) as GameObject;
		}
	}

	private void Update()
	{
		OnUpdate(Time.deltaTime);
	}

	protected virtual void OnUpdate(float dTime)
	{
		if(IsActionTaken == false)
		{
			delayTimeBeforeEffect	-= dTime;

			if(delayTimeBeforeEffect < 0f)
			{
				// The flag is set before the hook runs. Later frames then skip the countdown, so
				// OnTakeAction fires a single time.
				IsActionTaken		= true;
				OnTakeAction();
			}
		}
	}

	protected virtual void OnTakeAction()
	{

	}
}
