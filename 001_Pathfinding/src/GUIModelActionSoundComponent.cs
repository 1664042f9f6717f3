/*
 * Plays a sound each time the action binding of the GUI model on this object raises ActionTaken;
 * Start subscribes to the event and builds the SoundInfo once for reuse.
 */
using UnityEngine;

public class GUIModelActionSoundComponent : MonoBehaviour
{
	public SoundInfoData soundInfoData;

	private GUIModel GUIModel
	{
		get;
		set;
	}

	private ISoundInfo SoundInfo
	{
		get;
		set;
	}

	private void Start()
	{
		IGUIModelProviderComponent provider = ObjectUtils.SafeGetComponent<IGUIModelProviderComponent>(gameObject);
		GUIModel = provider.GetGUIModel();
		IActionBinding actionBinding = GUIModel.GetBinding<IActionBinding>();
		actionBinding.ActionTaken += ActionTaken;
		
		// Built once and passed again on every action.
		SoundInfo = new SoundInfo(soundInfoData, true);
	}

	private void ActionTaken(object sender, System.EventArgs args)
	{
		GameRoot.Instance.SoundManager.PlaySound(SoundInfo);
	}
}
