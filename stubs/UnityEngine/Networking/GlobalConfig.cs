// Stand-in for the Unity engine: transport-wide settings (held only).
namespace UnityEngine.Networking
{
    /// <summary>
    /// Every setting starts at zero here, unlike Unity's non-zero defaults.
    /// </summary>
    public class GlobalConfig
    {
        public ushort MaxHosts { get; set; }
        public ushort MaxPacketSize { get; set; }
        public uint MaxTimerTimeout { get; set; }
        public uint MinTimerTimeout { get; set; }
        public ushort ReactorMaximumReceivedMessages { get; set; }
        public ushort ReactorMaximumSentMessages { get; set; }
        public ReactorModel ReactorModel { get; set; }
        public uint ThreadAwakeTimeout { get; set; }
        public byte ThreadPoolSize { get; set; }
    }
}
