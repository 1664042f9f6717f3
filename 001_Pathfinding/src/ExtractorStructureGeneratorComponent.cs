/*
 * Builds the extractor structure for a placed object and gives it a looping work sound whose
 * volume follows whether the extractor is working. OnGenerateStructureData creates the Extractor
 * from the inspector arrays, subscribes to its destruction and starts the sound loop at zero
 * volume. Update then eases the volume every frame, and the Destroyed handler releases the sound.
 */
using System;

using UnityEngine;

public class ExtractorStructureGeneratorComponent : StructureGeneratorComponent
{
	public TechnologyName[] levelUpgradesTechnologyNames;
	public float[] upgradeTimeToNextLevel = new float[] { 1f };
	public float[] extractionRatioPerLevel = new float[] { 1f, 1.2f };
	
	public Transform throwingPoint;
	public float throwingPointRadius;
	
	public Transform soundSource;
	public SoundInfoData extractorWorkSound;
	
	#region Properties
	
	public ISoundData ExtractorWorkSoundData { get; set; }
	
	private SmoothSpeed SoundVolume { get; set; }
	
	private IExtractor Extractor { get; set; }
	
	#endregion
	
	#region Method & Functions
	
	protected override IStructure OnGenerateStructureData(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
	{
		Extractor = new Extractor(
			gameObject,
			orientation, 
			prebuildData, 
			levelUpgradesTechnologyNames, 
			upgradeTimeToNextLevel, 
			extractionRatioPerLevel,
			new Vector3Transform(throwingPoint),
			throwingPointRadius);
	
		Extractor.Destroyed += Extractor_Destroyed;

        SoundVolume = new SmoothSpeed(new float[] { 1f }, 1f, new float[] { 1f }, 0f);

		SoundInfo soundInfo = new SoundInfo(extractorWorkSound);
		soundInfo.Loop = true;
		
		if (soundSource == null)
		{
			soundSource = Extractor.GameObject.transform;
		}
		
		soundInfo.Position = new Vector3Transform(Extractor.GameObject.transform);
		ExtractorWorkSoundData = GameRoot.Instance.SoundManager.PlaySound(soundInfo);
		// The loop starts silent, and Update raises the volume through SoundVolume only while
		// Extractor.IsWorking is true.
		ExtractorWorkSoundData.Volume = 0f;
		
		return Extractor;
	}
	
	/// <summary>
	/// The handler destroys the looping sound, then unsubscribes itself so the destroyed extractor
	/// keeps no reference to this component.
	/// </summary>
	private void Extractor_Destroyed(object sender, EventArgs args)
	{
		if (ExtractorWorkSoundData != null)
		{
			ExtractorWorkSoundData.Destroy();
		}
		
		(sender as IDestroyed).Destroyed -= Extractor_Destroyed;
	}
	
	private void Update()
	{
		float deltaTime = Time.deltaTime;
		// A zero delta, as when the time scale is zero, leaves the volume unchanged for that
		// frame.
		if (deltaTime == 0f)
		{
			return;
		}
		
		// The working flag picks acceleration or deceleration, and SoundVolume's CurrentSpeed is
		// then copied directly into the sound volume.
		SmoothSpeed.UpdateMode soundVolumeMode = (Extractor.IsWorking) ? SmoothSpeed.UpdateMode.Acceleration : SmoothSpeed.UpdateMode.Deacceleration;
		SoundVolume.Update(deltaTime, soundVolumeMode);
		
		ExtractorWorkSoundData.Volume = SoundVolume.CurrentSpeed;
	}
	
	#endregion
}
