/*
 * Plays a sound each time the base activation logic reports the component active; deactivation
 * plays nothing.
 */
using UnityEngine;

public class SoundWhenActivatedComponent : BaseWhenActivatedComponent
{
    public SoundInfoData soundData;
    public Transform soundPosition;
    public bool useSoundPosition;

    private SoundInfo SoundInfo { get; set; }

    protected override void OnAwake()
    {
        base.OnAwake();

        if (soundPosition == null)
        {
            soundPosition = transform;
        }

        // The SoundInfo is built once in OnAwake and reused for every play, following
        // soundPosition only when useSoundPosition is set.
        SoundInfo = new SoundInfo(soundData, true);

        if (useSoundPosition)
        {
            SoundInfo.Position = new Vector3Transform(soundPosition);
        }
    }

    protected override void OnIsActive(bool isActive)
    {
        base.OnIsActive(isActive);
        
        if (isActive)
        {
            GameRoot.Instance.SoundManager.PlaySound(SoundInfo);
        }
    }
}
