// Stand-in for Unity's AudioSource, AudioClip and AudioListener (Unity is not part of this program): nothing
// is heard; a source plays its clip for the clip's length (looping if set), in real time, held while the
// listener is paused unless it ignores the pause.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public int priority { get; set; } = 128;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public float time { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            time = 0f;
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0f;
        }

        internal override void EngineEnable(bool enabled)
        {
            if (enabled && playOnAwake)
            {
                Play();
            }
            else if (!enabled)
            {
                Stop();
            }
        }

        internal override void EngineUpdate(float deltaTime)
        {
            if (!isPlaying || (AudioListener.pause && !ignoreListenerPause))
            {
                return;
            }
            time += Time.unscaledDeltaTime * Mathf.Abs(pitch);
            if (time >= clip.length)
            {
                if (loop && clip.length > 0f)
                {
                    time %= clip.length;
                }
                else
                {
                    Stop();
                }
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }
}
