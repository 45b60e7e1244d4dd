/*
 * Opus control request codes; each get code is its set code plus one.
 */
namespace FragLabs.Audio.Codecs.Opus
{
    public enum Ctl
    {
        SetBitrateRequest = 4002,
        GetBitrateRequest = 4003,
        SetInbandFECRequest = 4012,
        GetInbandFECRequest = 4013,
    }
}
