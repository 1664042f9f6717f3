/*
 * A smell of fixed base strength that expires after its duration, raising Destroyed once when
 * Update runs its lifetime down to 0.
 */
using System;

public class Smell : ISmell
{
	public Smell(int smellValue, float smellDuration, bool decreasing)
	{
		lifeTime = baseDuration = smellDuration;

		this.smellValue = smellValue;
		this.decreasing = decreasing;
	}

	public event EventHandler<EventArgs> Destroyed;
	
	#region ISmell implementation
	public float Value
	{
		get
		{
			// When decreasing, strength falls linearly with the remaining lifetime: value 10,
			// duration 4 and 1 second left gives 2.5.
			return decreasing ? smellValue * lifeTime / baseDuration : smellValue;
		}
	}

	public void Update(float dTime)
	{
		lifeTime -= dTime;
		
		if (lifeTime <= 0)
		{
			Destroy();
		}
	}
	#endregion
	
	#region IDestroyable implementation
	private void Destroy()
	{
		if (IsDestroyed)
		{
			return;
		}

		IsDestroyed = true;

		if (Destroyed != null)
		{
			Destroyed(this, EventArgs.Empty);
		}
	}
	
	public bool IsDestroyed
	{
		get;
		protected set;
	}
	#endregion
	
	float baseDuration;
	
	float lifeTime;
	
	bool decreasing;
	
	float smellValue;
}
