/*
 * Mirrors an extractor structure's working state onto particle emission. Start resolves the
 * IExtractor from the StructureComponent on structureComponentOwner and throws if that or the
 * particle system is missing. It then subscribes to IsWorkingChanged and applies the current state
 * at once.
 */
using System;
using UnityEngine;


	public class ExtractorIsWorkingParticleEmmisionControllerComponent : MonoBehaviour 
	{
		
		public Transform structureComponentOwner;
		
		public ParticleSystem targetParticleSystem;

		public bool reverse;

		public bool recursive = true;


		//============================
		// Attributes
		//============================

		IExtractor Extractor {get; set;}

		
		//============================
		// Messages
		//============================	

		void Start()
		{
			if (structureComponentOwner == null)
				throw new NullReferenceException("structureComponentOwner");

			Extractor = structureComponentOwner.gameObject.SafeGetComponent<StructureComponent>().Structure as IExtractor;

			if (Extractor == null)
				throw new GameException("Structure is not IExtractor");

			if (targetParticleSystem == null)
				throw new NullReferenceException("targetParticleSystem");

			Extractor.IsWorkingChanged += ExtractorIsWorking_Changed;

			// The XOR with reverse inverts the state: with reverse set, a working extractor turns
			// emission off and an idle one turns it on.
			SetEmmisionEnabled(targetParticleSystem, Extractor.IsWorking ^ reverse, recursive);
		}

		//============================
		// Handlers
		//============================

		void ExtractorIsWorking_Changed(object sender, ValueChangedEventArgs<bool> e)
		{
			SetEmmisionEnabled(targetParticleSystem, e.Value ^ reverse, recursive); 
		}

		
		//============================
		// Helpers
		//============================
		
		void SetEmmisionEnabled(ParticleSystem ps, bool value, bool recursive)
		{
			ps.enableEmission = value;

			if (recursive)
			{
				// With recursive set, every particle system found below the target receives the
				// same flag.
				foreach(var s in ps.transform.FindComponentsDown<ParticleSystem>())
					s.enableEmission = value;
			}
		}
	}
