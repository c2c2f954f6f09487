// Stand-in for the engine's audio: clips with a name and a length, sources that play them in frame time
// (nothing is heard), and the listener's global volume.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, float lengthSeconds)
        {
            return new AudioClip { name = name, length = lengthSeconds };
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;

        static AudioListener()
        {
            Engine.Resetting += () => volume = 1f;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool ignoreListenerVolume;
        /// <summary>Clips given to PlayOneShot, in order.</summary>
        public readonly List<AudioClip> playedOneShots = new List<AudioClip>();

        bool playing;
        bool paused;

        /// <summary>Play position in seconds.</summary>
        public float time { get; private set; }

        public bool isPlaying { get { return playing && clip != null; } }

        public void Play()
        {
            if (!paused) time = 0f;
            paused = false;
            playing = true;
        }

        public void Pause()
        {
            if (!playing) return;
            playing = false;
            paused = true;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            time = 0f;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            playedOneShots.Add(oneShot);
        }

        void Update()
        {
            if (!isPlaying) return;
            time += Time.deltaTime;
            if (time >= clip.length) Stop();
        }
    }
}
