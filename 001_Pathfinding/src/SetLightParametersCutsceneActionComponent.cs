/*
 * Sets the intensity of light to intensityValue only when the intensity flag is on. A null light
 * throws even when the flag is off.
 */
using UnityEngine;
using System;

public class SetLightParametersCutsceneActionComponent : ICutsceneActionComponent
{

	public Light	light;

	//intensity
	public bool		intensity;
	public float	intensityValue = 1f;

	#region implemented abstract members of ICutsceneActionComponent

	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		if (light == null) {
			throw new NullReferenceException("light");
		}
		
		if (intensity) {
			light.intensity = intensityValue;
		}
		
		
	}

	#endregion

}
