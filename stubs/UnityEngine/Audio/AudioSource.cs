// Stand-in for the Unity engine: AudioSource, which plays nothing aloud but keeps what it plays and for how long.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [NonSerialized] bool playing;
        [NonSerialized] float endTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }

        /// <summary>True from Play until the clip's length has passed in real time, or until Stop when looping.</summary>
        public bool isPlaying
        {
            get { return playing && (loop || Time.realtimeSinceStartup < endTime); }
        }

        public void Play()
        {
            playing = clip != null;
            if (playing)
                endTime = Time.realtimeSinceStartup + clip.length;
        }

        public void Stop()
        {
            playing = false;
        }

        /// <summary>Heard only: changes neither clip nor isPlaying.</summary>
        public void PlayOneShot(AudioClip clip)
        {
        }
    }
}
