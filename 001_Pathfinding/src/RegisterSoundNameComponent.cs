/*
 * Registers audioClip under soundName with the sound manager during Awake, and throws when the
 * clip is missing.
 */
using UnityEngine;

public class RegisterSoundNameComponent : MonoBehaviour
{
	public SoundName soundName;
	public AudioClip audioClip;

	private void Awake()
	{
		if (audioClip == null)
			throw new System.NullReferenceException("audioClip in gameObject"+gameObject.name);
		
		GameRoot.Instance.SoundManager.RegisterSound(soundName, audioClip);
	}
}
