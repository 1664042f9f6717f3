/*
 * Makes the character that triggers the special fearless for duration seconds, counting down in
 * fixed steps and clearing the flag when time runs out.
 */
using UnityEngine;

public class SpecialFearlessComponent : ISpecialComponent
{
	// Components
	// Parameters
	public float duration = 5.0F;

	// Variables
	// State
	private float CurrentTime
	{
		get;
		set;
	}

	private ICharacter Character
	{
		get;
		set;
	}

	// Messages
	// Methods

	protected override void OnDoSpecial (ICharacter source, object data)
	{
		if (source == null) {
			throw new System.ArgumentNullException ("source");
		}

		// Triggering again restarts the full duration.
		this.CurrentTime = this.duration;
		this.Character = source;
		this.Character.CharacterModel.fearless = true;
	}

	private void FixedUpdate ()
	{
		// A non-positive timer means idle, both before the first trigger and after expiry.
		if (this.CurrentTime <= 0.0F) {
			return;
		}

		this.CurrentTime -= Time.fixedDeltaTime;
		if (this.CurrentTime <= 0.0F) {
			this.Character.CharacterModel.fearless = false;
		}
	}
}
