/// <summary>
/// Destroyable sound instance that can play or stop, with adjustable volume and pitch.
/// </summary>
public interface ISoundData : IDestroyable, IDestroyed
{
    ISoundInfo SoundInfo { get; }
    bool IsPlaying { get; }

    void Play();
    void Stop();

    float Volume { get; set; }    
    float Pitch { get; set; }
}
