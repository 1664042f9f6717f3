/*
 * Turns scene fog on or off for this camera only, restoring the global setting after it renders.
 */
using UnityEngine;

public class CameraFogSettingsComponent : MonoBehaviour 
{
	public bool enableFog = true;
	
	bool previousFogState = false;
	
	void OnPreRender()
	{
		previousFogState = RenderSettings.fog;
		RenderSettings.fog = enableFog;
	}
	
	void OnPostRender()
	{
		RenderSettings.fog = previousFogState;
	}
}
