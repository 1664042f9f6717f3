/*
 * Base for a memory record about one sensed object. It holds the non-null object and a countdown
 * lifetime that ResetLiftime restores to BaseLifetime. It also keeps the vector from the agent,
 * which subclasses compute in CalculateVectorToAgent.
 */
using UnityEngine;

public abstract class BaseMemoryUnitAboutSensedObject : IMemoryUnitAboutSensedObject
{
	Vector3 vectorToAgentInMemory;

	public BaseMemoryUnitAboutSensedObject(object sensedObject, float lifetime)
	{
		if (sensedObject == null)
			throw new System.ArgumentNullException("sensedObject");

		Object = sensedObject;
		Lifetime = BaseLifetime = lifetime;
	}

	public object Object
	{
		get;
		protected set;
	}

	public float BaseLifetime
	{
		get;
		set;
	}

	public float Lifetime
	{
		get;
		set;
	}

	public float SqrDistance
	{
		get;
		protected set;
	}

	public bool IsInSensorium
	{
		get;
		set;
	}

	public Vector3 VectorToAgentInMemory
	{
		get
		{
			return vectorToAgentInMemory;
		}

		// Setting the vector also caches its squared length in SqrDistance, so distance checks
		// need no square root; the two stay in step only through this setter.
		protected set
		{
			SqrDistance = value.sqrMagnitude;
			vectorToAgentInMemory = value;
		}
	}

	public void ResetLiftime()
	{
		Lifetime = BaseLifetime;
	}

	public abstract bool CanObjectBeSensed
	{
		get;
	}

	public abstract void CalculateVectorToAgent(Vector3 fromPos);
}
