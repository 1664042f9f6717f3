/*
 * Creates the generator structure and reflects its working flag in sound, animation and particles.
 * OnGenerateStructureData requires a notification position and builds the Generator from the
 * inspector values. It then subscribes to IsWorking changes and to destruction, starts the looping
 * work sound at the sound source or the object itself, and applies the current working state at
 * once. Each later change of IsWorking goes through UpdateGeneratorWorkingState, and the Destroyed
 * handler destroys the sound and unsubscribes.
 */
using System;

using UnityEngine;

public class GeneratorStructureGeneratorComponent : StructureGeneratorComponent
{
	public TechnologyName[] levelUpgradesTechnologyNames;
	public float[] upgradeTimeToNextLevel = new float[] { 1f };
	public float unitOfEnergyProductionTime = 1f;
	public int unitOfEnergyProductionCost = 1;
	public float[] productionRatioByLevel = new float[] { 1f, 1.3f };
	
	public Animation[] animationsWhenWorking;
	public ParticleSystem[] particlesWhenWorking;
	
	public Transform notificationPosition;
	public Transform soundSource;
	public SoundInfoData generatorWorkSound;
	
	#region Properties
	
	private IVector3 SoundSourcePosition { get; set; }

	private ISoundData GeneratorWorkSoundData { get; set; }
	
	#endregion
	
	#region Methods & Functions
	
	protected override IStructure OnGenerateStructureData(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
	{
		if (notificationPosition == null)
		{
			// The notification position is required, so a missing one fails before any generator
			// is created.
			throw new System.NullReferenceException("notificationPosition");
		}
		
		IVector3 not = new Vector3Transform(notificationPosition);
		
		Generator generator  = new Generator(gameObject, orientation, prebuildData, not, unitOfEnergyProductionTime, unitOfEnergyProductionCost, levelUpgradesTechnologyNames, upgradeTimeToNextLevel, productionRatioByLevel);
		generator.IsWorking.ValueChanged += IsWorking_ValueChanged;
		
		generator.Destroyed += Generator_Destroyed;

        if (soundSource == null)
		{
			soundSource = generator.GameObject.transform;
		}
		
		// The sound position is taken from soundSource after it falls back to the generator's own
		// transform.
		SoundSourcePosition = new Vector3Transform(soundSource);
		
		InitializeSound();
		
		// This brings the effects in line with the starting value, because the subscription above
		// reacts only when ValueChanged is raised.
		UpdateGeneratorWorkingState(generator.IsWorking.Value);

		return generator;
	}
	
	private void InitializeSound()
	{
		// The loop is created through PlaySound, and after that UpdateGeneratorWorkingState plays
		// or stops it.
		SoundInfo soundInfo = new SoundInfo(generatorWorkSound, false);
		soundInfo.Loop = true;
		soundInfo.Position = SoundSourcePosition;
		
		GeneratorWorkSoundData = GameRoot.Instance.SoundManager.PlaySound(soundInfo);
	}
	
	// ================================
	// Handlers
	// ================================
	
	private void IsWorking_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
	{
		UpdateGeneratorWorkingState(args.Value);
	}
	
	private void UpdateGeneratorWorkingState(bool state)
	{
		if (state)
		{
			GeneratorWorkSoundData.Play();
		}
		else 
		{
			GeneratorWorkSoundData.Stop();
		}

		foreach (Animation animation in animationsWhenWorking)
		{
			if (animation != null)
			{
				foreach (AnimationState animationState in animation)
				{
					// Speed 1 runs every state, and speed 0 freezes it in place rather than
					// rewinding it.
					animationState.speed = (state) ? 1f : 0f;
				}
			}
		}
		
		for (int i=0; i<particlesWhenWorking.Length; i++)
		{
			ParticleUtils.SetEmmisionEnabled(particlesWhenWorking[i].transform, state, true);
		}
	}
	
	private void Generator_Destroyed(object sender, EventArgs args)
	{
		// The sound is destroyed together with the generator, and the handler then detaches itself
		// from the sender.
		if (GeneratorWorkSoundData != null)
		{
			GeneratorWorkSoundData.Destroy();
		}
		
		(sender as IDestroyed).Destroyed -= Generator_Destroyed;
	}
	
	#endregion
}
