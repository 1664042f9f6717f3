/*
 * Plays a hover sound through the sound manager while the pointer is over this object's collider.
 * No sound info is built for SoundName._none, and then hovering stays silent.
 */
using UnityEngine;

public class OnHoverPlaySoundComponent : MonoBehaviour {

	public SoundInfoData hoverSound;
	
	public SoundInfo HoverSoundInfo { get; set; }
	
	public ISoundData HoverSoundData { get; set; }
	
	void Awake() {
		if(hoverSound.soundName != SoundName._none) {
			this.HoverSoundInfo = new SoundInfo(hoverSound, true);
		}
	}
	
	void Start() {

	}

	void OnMouseEnter() {
		if(HoverSoundInfo != null) {
			// Any sound from an earlier hover that is still alive is destroyed first, so only one
			// hover sound plays at a time; the exit handler does the same.
			if(HoverSoundData != null && !HoverSoundData.IsDestroyed) {
				HoverSoundData.Destroy();
			}
			HoverSoundData = GameRoot.Instance.SoundManager.PlaySound(HoverSoundInfo);
		}
	}
	
		void OnMouseExit() {
			if(HoverSoundData != null && !HoverSoundData.IsDestroyed) {
				HoverSoundData.Destroy();
			}
		}
}
