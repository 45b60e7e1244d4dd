// A small replacement for the FragLabs Opus wrapper's OpusEncoder, built on the Concentus package
// (a managed Opus port) instead of native libopus.
using Concentus;
using Concentus.Enums;

namespace FragLabs.Audio.Codecs.Opus
{
    /// <summary>
    /// Encodes 16-bit PCM held in a byte array (two bytes per sample, little-endian, channels
    /// interleaved) into Opus frames.
    /// </summary>
    public class OpusEncoder
    {
        /// <summary>Size of the buffer Encode returns; the encoded bytes sit at its start.</summary>
        const int MaxDataBytes = 4000;

        IOpusEncoder encoder;
        int channels;

        /// <summary>
        /// The sampling rate must be one Opus takes (8000, 12000, 16000, 24000 or 48000) and the
        /// channels 1 or 2.
        /// </summary>
        public static OpusEncoder Create(int inputSamplingRate, int inputChannels, Application application)
        {
            OpusEncoder result = new OpusEncoder();
            // Application carries the libopus values, which Concentus's OpusApplication shares.
            result.encoder = OpusCodecFactory.CreateEncoder(inputSamplingRate, inputChannels, (OpusApplication)application);
            result.channels = inputChannels;
            return result;
        }

        /// <summary>
        /// Encodes the first length bytes of pcm as one frame, so they must hold a frame length Opus
        /// takes (2.5 to 60 ms). Returns a MaxDataBytes buffer whose first encodedLength bytes are
        /// the frame.
        /// </summary>
        public byte[] Encode(byte[] pcm, int length, out int encodedLength)
        {
            short[] samples = new short[length / 2];
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = (short)(pcm[2 * i] | pcm[2 * i + 1] << 8);
            }
            byte[] encoded = new byte[MaxDataBytes];
            encodedLength = encoder.Encode(samples, samples.Length / channels, encoded, encoded.Length);
            return encoded;
        }
    }
}
