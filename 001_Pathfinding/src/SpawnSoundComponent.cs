/*
 * Plays soundInfoData once as a self-destroying sound at the object's position at spawn time.
 * spawnMethod chooses Awake or Start, and any other value plays nothing.
 */
using UnityEngine;

public class SpawnSoundComponent : MonoBehaviour
{
	public SoundInfoData soundInfoData;
	public SceneLoadMethod spawnMethod = SceneLoadMethod.Start;

	private void Awake()
	{
		if(spawnMethod == SceneLoadMethod.Awake)
			DoSpawning();
	}

	private void Start()
	{
		if(spawnMethod == SceneLoadMethod.Start)
			DoSpawning();
	}

	private void DoSpawning()
	{
		var soundInfo = new SoundInfo(soundInfoData);
		soundInfo.AutoDestroy = true;
		soundInfo.Position = new Vector3Wrapper(transform.position);
		
		GameRoot.Instance.SoundManager.PlaySound(soundInfo);
	}
}
