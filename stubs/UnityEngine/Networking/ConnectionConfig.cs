// Stand-in for the Unity engine: per-connection settings and channel list.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class ConnectionConfig
    {
        public List<QosType> Channels = new List<QosType>();

        /// <summary>
        /// Every setting except ConnectTimeout starts at zero or false here, and AcksType at
        /// Acks32. Unity gives most of them non-zero defaults, such as a 1440-byte PacketSize.
        /// </summary>
        public uint AckDelay { get; set; }
        public ConnectionAcksType AcksType { get; set; }
        public uint AllCostTimeout { get; set; }
        public float BandwidthPeakFactor { get; set; }
        public uint ConnectTimeout { get; set; } = 2000;
        public uint DisconnectTimeout { get; set; }
        public ushort FragmentSize { get; set; }
        public uint InitialBandwidth { get; set; }
        public ushort MaxCombinedReliableMessageCount { get; set; }
        public ushort MaxCombinedReliableMessageSize { get; set; }
        public byte MaxConnectionAttempt { get; set; }
        public ushort MaxSentMessageQueueSize { get; set; }
        public uint MinUpdateTimeout { get; set; }
        public byte NetworkDropThreshold { get; set; }
        public byte OverflowDropThreshold { get; set; }
        public ushort PacketSize { get; set; }
        public uint PingTimeout { get; set; }
        public uint ReducedPingTimeout { get; set; }
        public uint ResendTimeout { get; set; }
        public uint SendDelay { get; set; }
        public uint UdpSocketReceiveBufferMaxSize { get; set; }
        public bool UsePlatformSpecificProtocols { get; set; }
        public ushort WebSocketReceiveBufferMaxSize { get; set; }

        // Channel ids follow the call order: 0, 1, 2, ...
        public byte AddChannel(QosType value)
        {
            Channels.Add(value);
            return (byte)(Channels.Count - 1);
        }

        /// <summary>
        /// In this stub the body is empty, so nothing is checked. Unity throws when a setting such
        /// as the packet size is out of range.
        /// </summary>
        public static void Validate(ConnectionConfig config)
        {
        }
    }
}
