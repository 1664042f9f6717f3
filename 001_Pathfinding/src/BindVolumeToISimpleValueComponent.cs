/*
 * Seeds a value component with the sound manager's current volume at start, then writes each later
 * change of that component back to the volume.
 */
using System;
using UnityEngine;

public class BindVolumeToISimpleValueComponent : MonoBehaviour
{
	public ISimpleValueComponent valueSource;
	
	private void Start ()
	{
		if (valueSource == null) {
			throw new NullReferenceException ("valueSource");
		}
		valueSource.SetValue (GameRoot.Instance.SoundManager.Volume);
		valueSource.ValueChanged += ValueSource_ValueChanged;
	}

	private void ValueSource_ValueChanged (object sender, EventArgs args)
	{
		UpdateVolume ();
	}

	private void UpdateVolume ()
	{
		// The cast assumes the component holds a float.
		GameRoot.Instance.SoundManager.Volume = (float)valueSource.GetValue ();
	}
}
