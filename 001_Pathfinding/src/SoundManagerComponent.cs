/*
 * Registers the inspector's audio source prefabs by type with the game's SoundManager during
 * Awake, throwing on a null array or prefab and requiring a _default entry.
 */
using UnityEngine;
using System;

public class SoundManagerComponent : MonoBehaviour
{
	[Serializable]
	public class AudioSourceData
	{
		public AudioSourceType audioSourceType;
		public GameObject audioSourcePrefab;
	}
	
	public AudioSourceData[] audioSources;
	
	private void Awake()
	{
		if(audioSources == null)
			throw new System.NullReferenceException("audioSourcePrefab");
		
		// The concrete SoundManager is needed to reach AudioSourcePrefabs.
		var soundManager = GameRoot.Instance.SoundManager as SoundManager;
		
		foreach(var audioSource in audioSources)
		{
			if(audioSource.audioSourcePrefab == null)
				throw new System.NullReferenceException("audioSources[].audioSourcePrefab");
			
			soundManager.AudioSourcePrefabs.Add(audioSource.audioSourceType, audioSource.audioSourcePrefab);
		}
		
		//fregment: default audio source
		GameObject defaultAudioSourcePrefab;
		// Checked after all entries are added, so the _default entry may appear anywhere in the
		// array.
		if(!soundManager.AudioSourcePrefabs.TryGetValue(AudioSourceType._default, out defaultAudioSourcePrefab))
			throw new GameException(AudioSourceType._default+" must be present in audioSources");
	}
}
