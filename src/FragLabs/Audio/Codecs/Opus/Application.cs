/*
 * Opus encoder application modes, using the numeric codes the native Opus API expects.
 */
namespace FragLabs.Audio.Codecs.Opus
{
    public enum Application
    {
        Voip = 2048,
        Audio = 2049,
        Restricted_LowLatency = 2051
    }
}
