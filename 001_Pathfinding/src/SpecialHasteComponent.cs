/*
 * Passes the duration and value to the source's character model through AddHaste, which applies
 * the haste effect.
 */
using UnityEngine;

public class SpecialHasteComponent : ISpecialComponent
{
	// Parameters
	public float duration = 5.0f;
	public float value = 0.5F;

	protected override void OnDoSpecial (ICharacter source, object data)
	{
		if (source == null) {
			throw new System.ArgumentNullException ("source");
		}

		source.CharacterModel.AddHaste (duration, value);
	}
}
