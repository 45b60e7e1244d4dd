// A small replacement for the FragLabs Opus wrapper's OpusDecoder, built on the Concentus package
// (a managed Opus port) instead of native libopus.
using System;
using Concentus;

namespace FragLabs.Audio.Codecs.Opus
{
    /// <summary>
    /// Decodes Opus frames into 16-bit PCM held in a byte array (two bytes per sample,
    /// little-endian, channels interleaved). Decoding is stateful, so each stream needs its own
    /// decoder.
    /// </summary>
    public class OpusDecoder
    {
        IOpusDecoder decoder;
        int channels;
        // Samples per channel in the longest Opus frame, 120 ms.
        int maxFrameSize;

        /// <summary>
        /// The sample rate must be one Opus takes (8000, 12000, 16000, 24000 or 48000) and the
        /// channels 1 or 2.
        /// </summary>
        public static OpusDecoder Create(int outputSampleRate, int outputChannels)
        {
            OpusDecoder result = new OpusDecoder();
            result.decoder = OpusCodecFactory.CreateDecoder(outputSampleRate, outputChannels);
            result.channels = outputChannels;
            result.maxFrameSize = outputSampleRate * 120 / 1000;
            return result;
        }

        /// <summary>
        /// Decodes the first length bytes of data, one Opus frame. The result is the decoded PCM,
        /// decodedLength bytes long.
        /// </summary>
        public byte[] Decode(byte[] data, int length, out int decodedLength)
        {
            short[] samples = new short[maxFrameSize * channels];
            int count = decoder.Decode(new ReadOnlySpan<byte>(data, 0, length), samples, maxFrameSize, false) * channels;
            decodedLength = count * 2;
            byte[] pcm = new byte[decodedLength];
            for (int i = 0; i < count; i++)
            {
                pcm[2 * i] = (byte)samples[i];
                pcm[2 * i + 1] = (byte)(samples[i] >> 8);
            }
            return pcm;
        }
    }
}
