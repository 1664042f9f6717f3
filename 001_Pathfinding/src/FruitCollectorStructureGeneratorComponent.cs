/*
 * Builds the fruit collector structure and runs a looping work sound whose volume follows the
 * collector's working state. OnGenerateStructureData creates the FruitCollector with its throwing
 * point and demolishable flag, subscribes to its destruction and starts the loop at zero volume.
 * Update then eases the volume each frame, and the Destroyed handler destroys the sound.
 */
using System;

using UnityEngine;

public class FruitCollectorStructureGeneratorComponent : StructureGeneratorComponent
{
	public bool demolishable;
	
	public Transform throwingPoint;
	public float throwingPointRadius; 
	
	public Transform soundSource;
	public SoundInfoData fruitCollectorWorkSound;
	
	#region Properties
	
	public ISoundData FruitCollectorWorkSoundData { get; set; }
	
	private SmoothSpeed SoundVolume { get; set; }
 	
	private FruitCollector FruitCollector { get; set; }
	
	#endregion
	
	#region Method & Functions
	
	protected override IStructure OnGenerateStructureData(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
	{
		FruitCollector = new FruitCollector(
			gameObject,
			orientation, 
			prebuildData, 
			new Vector3Transform(throwingPoint),
			throwingPointRadius,
			demolishable);
	
		FruitCollector.Destroyed += FruitCollector_Destroyed;

        SoundVolume = new SmoothSpeed(new float[] { 1f }, 1f, new float[] { 1f }, 0f);

		SoundInfo soundInfo = new SoundInfo(fruitCollectorWorkSound);
		soundInfo.Loop = true;
		
		if (soundSource == null)
		{
			soundSource = FruitCollector.GameObject.transform;
		}
		
		soundInfo.Position = new Vector3Transform(FruitCollector.GameObject.transform);
		
		FruitCollectorWorkSoundData = GameRoot.Instance.SoundManager.PlaySound(soundInfo);
		// The sound starts muted, and Update raises it only while FruitCollector.IsWorking is
		// true.
		FruitCollectorWorkSoundData.Volume = 0f;
		
		return FruitCollector;
	}
	
	/// <summary>
	/// The handler releases the sound first and then detaches itself from the destroyed collector.
	/// </summary>
	private void FruitCollector_Destroyed(object sender, EventArgs args)
	{
		if (FruitCollectorWorkSoundData != null)
		{
			FruitCollectorWorkSoundData.Destroy();
		}
		
		(sender as IDestroyed).Destroyed -= FruitCollector_Destroyed;
	}
	
	private void Update()
	{
		float deltaTime = Time.deltaTime;
		// A paused frame with zero delta skips the volume update entirely.
		if (deltaTime == 0f)
		{
			return;
		}
		
		// SoundVolume accelerates while the collector works and decelerates while it is idle, and
		// its CurrentSpeed is used as the volume.
		SmoothSpeed.UpdateMode soundVolumeMode = (FruitCollector.IsWorking) ? SmoothSpeed.UpdateMode.Acceleration : SmoothSpeed.UpdateMode.Deacceleration;
		SoundVolume.Update(deltaTime, soundVolumeMode);
		
		FruitCollectorWorkSoundData.Volume = SoundVolume.CurrentSpeed;
	}
	
	#endregion
}
