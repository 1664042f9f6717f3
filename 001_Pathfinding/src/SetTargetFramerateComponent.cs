/*
 * Sets the application's target frame rate at start. If restoreOnDestroy is on, the previous value
 * is put back on destroy.
 */
using UnityEngine;

public class SetTargetFramerateComponent : MonoBehaviour {

	public int targetFramerate = 100;
	public bool restoreOnDestroy = true;
	
	private int preservedFramerate;
	private bool framerateSet = false;

	void Start() {
		// framerateSet stays false if Start never ran, so OnDestroy then writes nothing back.
		framerateSet = true;
		preservedFramerate = Application.targetFrameRate;
		Application.targetFrameRate = targetFramerate;
	}
	
	void OnDestroy() {
		if(framerateSet && restoreOnDestroy) {
			Application.targetFrameRate = preservedFramerate;
		}
	}
}
