// Stand-in for UnityEngine's audio types. No sound is made: an AudioSource plays over its clip's
// length on the engine clock and prints "[audio] play <clip>"; listener and filters hold values.
using System;

namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            return clip;
        }
    }

    public partial class AudioSource : Behaviour
    {
        float m_StartTime = -1f;

        public AudioSource()
        {
            volume = 1f;
            pitch = 1f;
            playOnAwake = true;
        }

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; }
        public float volume { get; set; }
        public float pitch { get; set; }

        public void Play()
        {
            if (clip == null) return;
            m_StartTime = Time.unscaledTime;
            Console.WriteLine("[audio] play " + clip.name);
        }

        public void Stop() { m_StartTime = -1f; }

        public bool isPlaying
        {
            get
            {
                if (m_StartTime < 0f || clip == null) return false;
                // The clip's length is measured here on unscaled time with pitch ignored, unlike
                // Unity, where a pitch other than 1 changes how long a clip plays.
                return loop || Time.unscaledTime - m_StartTime < clip.length;
            }
        }

        internal override void OnCloned() { m_StartTime = -1f; }
    }

    public partial class AudioListener : Behaviour { }

    public partial class AudioLowPassFilter : Behaviour
    {
        public AudioLowPassFilter() { cutoffFrequency = 5000f; lowpassResonaceQ = 1f; }
        public float cutoffFrequency { get; set; }
        public float lowpassResonaceQ { get; set; }
    }

    public partial class AudioHighPassFilter : Behaviour
    {
        public AudioHighPassFilter() { cutoffFrequency = 5000f; highpassResonaceQ = 1f; }
        public float cutoffFrequency { get; set; }
        public float highpassResonaceQ { get; set; }
    }

    public partial class AudioEchoFilter : Behaviour
    {
        public AudioEchoFilter() { delay = 500f; decayRatio = 0.5f; dryMix = 1f; wetMix = 1f; }
        public float delay { get; set; }
        public float decayRatio { get; set; }
        public float dryMix { get; set; }
        public float wetMix { get; set; }
    }

    public partial class AudioDistortionFilter : Behaviour
    {
        public AudioDistortionFilter() { distortionLevel = 0.5f; }
        public float distortionLevel { get; set; }
    }
}
