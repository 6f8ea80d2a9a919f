// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener (Unity engine): nothing is heard; a source
// plays from Play until its clip's length has passed in real time times pitch, unless it loops.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class AudioClip : Object
    {
        float clipLength;

        public float length { get { return clipLength; } }

        // A blank clip of lengthSamples / frequency seconds.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Unity throws for a sample count, channel count or frequency of zero or less; this
            // stub takes any, and a frequency of zero or less gives length 0.
            return new AudioClip { name = name, clipLength = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public partial class AudioSource : Behaviour
    {
        bool playing;
        bool paused;
        float position;
        readonly List<float> oneShots = new List<float>();

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        public float spatialBlend { get; set; }

        public bool isPlaying { get { return playing && !paused || oneShots.Count > 0; } }

        public float time
        {
            get { return position; }
            set { position = clip != null ? System.Math.Clamp(value, 0f, clip.length) : 0f; }
        }

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            paused = false;
            position = 0f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null && clip.length > 0f) oneShots.Add(clip.length);
        }

        public void Pause()
        {
            if (playing) paused = true;
        }

        public void UnPause()
        {
            paused = false;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            position = 0f;
            oneShots.Clear();
        }

        // Called once a frame for every enabled AudioSource on an active object (Time.unscaledDeltaTime).
        internal void Advance(float dt)
        {
            // Unity plays a negative pitch backwards; here position still moves forward by dt
            // times the pitch's size.
            float step = dt * System.Math.Abs(pitch);
            for (int i = oneShots.Count - 1; i >= 0; i--)
            {
                oneShots[i] -= step;
                if (oneShots[i] <= 0f) oneShots.RemoveAt(i);
            }
            if (!playing || paused) return;
            float length = clip != null ? clip.length : 0f;
            position += step;
            if (position < length) return;
            if (loop)
            {
                position = length > 0f ? position % length : 0f;
            }
            else
            {
                playing = false;
                position = 0f;
            }
        }
    }

    public partial class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
