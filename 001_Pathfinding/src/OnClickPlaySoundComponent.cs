using UnityEngine;

public class OnClickPlaySoundComponent : MonoBehaviour {

	public SoundInfoData actionSound;
	
	public SoundInfo ActionSoundInfo { get; set; }
	
	void Awake() {
		// With SoundName._none no SoundInfo is built, so a click stays silent.
		if(actionSound.soundName != SoundName._none) {
			this.ActionSoundInfo = new SoundInfo(actionSound, true);
		}
	}
	
	void Start() {

	}

	void OnMouseDown() {
		if(this.ActionSoundInfo != null) {
			GameRoot.Instance.SoundManager.PlaySound(this.ActionSoundInfo);
		}
	}
}
