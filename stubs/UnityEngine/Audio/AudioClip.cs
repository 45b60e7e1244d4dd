// Stand-in for the Unity engine: AudioClip, sample data kept in memory.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public float length
        {
            get { return (float)samples / frequency; }
        }

        AudioClip()
        {
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            clip.data = new float[lengthSamples * channels];
            return clip;
        }

        /// <summary>Reads data.Length values (channels interleaved) from the given sample on, wrapping
        /// around the end of the clip.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            Microphone.Fill(this);
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++)
                data[i] = this.data[(start + i) % this.data.Length];
            return true;
        }

        /// <summary>Writes data.Length values (channels interleaved) from the given sample on, wrapping
        /// around the end of the clip.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++)
                this.data[(start + i) % this.data.Length] = data[i];
            return true;
        }
    }
}
