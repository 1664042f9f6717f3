/// <summary>
/// Describes a sound to play. The protected constructor sets BaseVolume to 1 and
/// SoundGeneratorRadius to -1, and every public constructor chains through it by way of the
/// name-and-source-type constructor, using AudioSourceType._default unless one is given. The
/// autoDestroy overloads then set AutoDestroy. The SoundInfoData overloads copy volume, radius,
/// priority and the music, pause and time-scale flags from the data and replace AudioSourceType
/// with the data's own; AutoDestroy stays false unless it is passed. No constructor sets Loop or
/// Position.
/// </summary>
public class SoundInfo : ISoundInfo
{
	protected SoundInfo ()
	{
		BaseVolume = 1f;
		SoundGeneratorRadius = -1f;
	}

	public SoundInfo (SoundName soundName) : this(soundName, AudioSourceType._default)
	{
	}
	
	public SoundInfo (SoundName soundName, AudioSourceType audioSourceType) : this()
	{
		// _none is rejected so every public path yields a named sound.
		if (soundName == SoundName._none)
		{
			throw new GameException("SoundName cannot be: " + soundName);
		}

		SoundName = soundName;
		AudioSourceType = audioSourceType;
	}

	public SoundInfo (SoundName soundName, bool autoDestroy) : this(soundName, AudioSourceType._default, autoDestroy)
	{

	}

	public SoundInfo (SoundName soundName, AudioSourceType audioSourceType, bool autoDestroy) : this(soundName, audioSourceType)
	{
		AutoDestroy = autoDestroy;
	}

	public SoundInfo (SoundInfoData soundInfoData, bool autoDestroy) : this (soundInfoData.soundName, autoDestroy)
	{		
		BaseVolume = soundInfoData.baseVolume;
		SoundGeneratorRadius = soundInfoData.SoundGeneratorRadius;
		SoundPriority = soundInfoData.soundPriority;
		IsMusic = soundInfoData.isMusic;
		IgnorePause = soundInfoData.ignorePause;
		IgnoreTimeScale = soundInfoData.ignoreTimeScale;
		AudioSourceType = soundInfoData.audioSourceType;
	}
	
	public SoundInfo (SoundInfoData soundInfoData) : this (soundInfoData, false)
	{
	}

	#region ISoundInfo implementation
	
	public SoundName SoundName
	{
		get;
		set;
	}
	
	public bool Loop 
	{
		get;
		set;
	}
	
	public bool AutoDestroy
	{
		get;
		set;
	}
	
	public IVector3 Position
	{
		get;
		set;
	}
	
	public float SoundGeneratorRadius
	{
		get;
		set;
	}
	
	public float BaseVolume
	{
		get;
		set;
	}
	
	public SoundPriority SoundPriority
	{
		get;
		set;
	}
	
	public bool IsMusic
	{
		get;
		set;
	}
	
	public bool IgnorePause
	{
		get;
		set;
	}
	
	public bool IgnoreTimeScale 
	{
		get;
		set;
	}
	
	public AudioSourceType AudioSourceType 
	{
		get;
		protected set;
	}
	#endregion
}
