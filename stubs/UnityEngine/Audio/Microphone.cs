// Stand-in for the Unity engine: Microphone, one device that records from the WAV file named by the
// environment variable UNITY_MICROPHONE_WAV (16-bit PCM, mono or stereo), looping over it, or silence.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Microphone
    {
        static AudioClip clip;
        static bool recording;
        static bool looping;
        static float startTime;
        static long written;
        static float[] source;

        public static string[] devices
        {
            // Always this one fixed device name, whereas Unity lists the recording devices
            // actually present on the system.
            get { return new string[] { "Console microphone" }; }
        }

        /// <summary>A mono clip of lengthSec * frequency samples that fills at frequency samples per
        /// second of real time.</summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            // The deviceName argument is ignored here, while Unity records from the named device,
            // or from the default one when it is null.
            clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            looping = loop;
            recording = true;
            written = 0;
            string path = Environment.GetEnvironmentVariable("UNITY_MICROPHONE_WAV");
            source = string.IsNullOrEmpty(path) ? new float[0] : LoadWav(path, frequency);
            startTime = Time.realtimeSinceStartup;
            return clip;
        }

        public static void End(string deviceName)
        {
            Fill(clip);
            recording = false;
        }

        public static bool IsRecording(string deviceName)
        {
            Fill(clip);
            return recording;
        }

        /// <summary>The sample the next recorded one goes to (0 when not recording).</summary>
        public static int GetPosition(string deviceName)
        {
            Fill(clip);
            return recording ? (int)(written % clip.samples) : 0;
        }

        /// <summary>Writes the samples that are due by now into the recording clip.</summary>
        internal static void Fill(AudioClip target)
        {
            // Samples reach the clip only when a Microphone call or Fill runs, not continuously in
            // the background as Unity records them.
            if (!recording || !ReferenceEquals(target, clip))
                return;
            long due = (long)((Time.realtimeSinceStartup - startTime) * clip.frequency);
            if (!looping && due > clip.samples)
                due = clip.samples;
            for (long i = Math.Max(written, due - clip.samples); i < due; i++)
                clip.data[i % clip.samples] = source.Length > 0 ? source[i % source.Length] : 0f;
            written = due;
            if (!looping && written == clip.samples)
                recording = false;
        }

        /// <summary>The file's samples as mono at the given frequency (channels averaged, linear
        /// interpolation).</summary>
        static float[] LoadWav(string path, int frequency)
        {
            byte[] bytes = File.ReadAllBytes(path);
            int channels = 1;
            int rate = frequency;
            float[] mono = new float[0];
            int pos = 12;
            while (pos + 8 <= bytes.Length)
            {
                string id = Encoding.ASCII.GetString(bytes, pos, 4);
                int size = BinaryPrimitives.ReadInt32LittleEndian(bytes.AsSpan(pos + 4));
                pos += 8;
                if (id == "fmt ")
                {
                    channels = BinaryPrimitives.ReadInt16LittleEndian(bytes.AsSpan(pos + 2));
                    rate = BinaryPrimitives.ReadInt32LittleEndian(bytes.AsSpan(pos + 4));
                }
                else if (id == "data")
                {
                    if (size < 0 || size > bytes.Length - pos)
                        size = bytes.Length - pos;
                    mono = new float[size / (2 * channels)];
                    for (int f = 0; f < mono.Length; f++)
                    {
                        float sum = 0f;
                        for (int c = 0; c < channels; c++)
                            sum += BinaryPrimitives.ReadInt16LittleEndian(bytes.AsSpan(pos + (f * channels + c) * 2));
                        mono[f] = sum / channels / 32768f;
                    }
                    break;
                }
                pos += size + (size & 1);
            }
            float[] result = new float[(long)mono.Length * frequency / rate];
            for (int i = 0; i < result.Length; i++)
            {
                double at = (double)i * rate / frequency;
                int a = (int)at;
                int b = Math.Min(a + 1, mono.Length - 1);
                result[i] = mono[a] + (mono[b] - mono[a]) * (float)(at - a);
            }
            return result;
        }
    }
}
