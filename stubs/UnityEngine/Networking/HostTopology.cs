// Stand-in for the Unity engine: a host's connection config and connection limit.
namespace UnityEngine.Networking
{
    public class HostTopology
    {
        public ConnectionConfig DefaultConfig { get; }
        public int MaxDefaultConnections { get; }

        public float MessagePoolSizeGrowthFactor { get; set; }
        public ushort ReceivedMessagePoolSize { get; set; }
        public ushort SentMessagePoolSize { get; set; }

        public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
        {
            DefaultConfig = defaultConfig;
            MaxDefaultConnections = maxDefaultConnections;
        }
    }
}
