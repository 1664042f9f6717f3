/*
 * On Start, picks one SoundInfoData at random and plays it once as a self-destroying sound, either
 * following this transform or fixed at its current position; a null or empty list plays nothing.
 */
using UnityEngine;

public class SpawnRandomSoundComponent : MonoBehaviour
{
	public bool positionIsTransform;
	public SoundInfoData[] soundInfoDataList;

	private void Start()
	{
		if(soundInfoDataList == null || soundInfoDataList.Length == 0)
			return;

		// The integer Random.Range excludes its upper bound, so every index from 0 to Length-1 can
		// be chosen.
		SoundInfoData data = soundInfoDataList[Random.Range(0, soundInfoDataList.Length)];

		var soundInfo = new SoundInfo(data);
		soundInfo.AutoDestroy = true;
		
		if(positionIsTransform)
			soundInfo.Position = new Vector3Transform(transform);
		else
			soundInfo.Position = new Vector3Wrapper(transform.position);
		
		GameRoot.Instance.SoundManager.PlaySound(soundInfo);
	}
}
