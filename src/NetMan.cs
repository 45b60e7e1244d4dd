/*
 * Common base for the client and server network managers, built on the low-level networking
 * transport. InitializeNetwork first lets the subclass set up its message handlers, then wraps one
 * shared byte buffer in a reader and a writer and starts the transport. StartHost then opens a
 * socket with four channels whose IDs are stored for later sends. Entities are kept in a
 * collection keyed by ID and can also be found by connection. WriteObject serializes a single
 * value into the shared writer.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Types;

public abstract class NetMan : MonoBehaviour
{
    protected NetworkReader reader;
    protected NetworkWriter writer;

    /// <summary>
    /// Stays -1 until a host has been opened.
    /// </summary>
    [NonSerialized]
    public int host = -1;
    /// <summary>
    /// The reader and writer both wrap this one buffer, so writing overwrites whatever was last
    /// read.
    /// </summary>
    protected byte[] buffer = new byte[8192];

    protected NetworkEventType rData;
    protected int rConnection;
    protected int rChannel;
    protected int rDataSize;
    protected byte rError;

    [SerializeField]
    protected GameMan gameMan;

    [NonSerialized]
    public EntityCollection entities = new EntityCollection();

    public string GetAddress(int connection)
    {
        string address;
        int port;
        NetworkID nID;
        NodeID dstNode;
        // Any error code from the lookup is left in rError rather than checked here.
        NetworkTransport.GetConnectionInfo(host, connection, out address, out port, out nID, out dstNode, out rError);
        return address;
    }

    /// <summary>
    /// Reverses the given array in place on little-endian machines and returns that same array,
    /// e.g. {1, 2} becomes {2, 1}.
    /// </summary>
    public static byte[] NetworkOrder(byte[] bytes)
    {
        if (BitConverter.IsLittleEndian)
            Array.Reverse(bytes);

        return bytes;
    }

    public ShEntity FindByID(short ID)
    {
        // Checking Contains first means an unknown ID gives null.
        if (entities.Contains(ID))
            return entities[ID];

        return null;
    }

    public T FindByID<T>(short ID) where T : ShEntity
    {
        return FindByID(ID) as T;
    }

    public ShEntity FindByConnection(int connection)
    {
        // Linear scan that skips server-side entities and returns the first one on the given
        // connection.
        foreach (ShEntity entity in entities)
        {
            if (!entity.svEntity.IsServerside() && entity.svEntity.GetConnection() == connection)
                return entity;
        }

        return null;
    }

    public T FindByConnection<T>(int connection) where T : ShEntity
    {
        return FindByConnection(connection) as T;
    }

    public void InitializeNetwork()
    {
        // The subclass handlers are set up before the transport is initialized.
        UpdateHandlers();
        reader = new NetworkReader(buffer);
        writer = new NetworkWriter(buffer);

        GlobalConfig gConfig = new GlobalConfig
        {
            MaxHosts = 4,
            MaxPacketSize = 1452,
            MaxTimerTimeout = 2000,
            MinTimerTimeout = 1,
            ReactorMaximumReceivedMessages = 4096,
            ReactorMaximumSentMessages = 4096,
            ReactorModel = ReactorModel.SelectReactor,
            ThreadAwakeTimeout = 1,
            ThreadPoolSize = 4
        };

        NetworkTransport.Init(gConfig);
    }

    public int StartHost(int connectionCount, int port)
    {
        ConnectionConfig config = new ConnectionConfig
        {
            AckDelay = 40,
            AcksType = ConnectionAcksType.Acks32,
            AllCostTimeout = 20,
            BandwidthPeakFactor = 2,
            ConnectTimeout = 2000,
            DisconnectTimeout = 2000,
            FragmentSize = 1024,
            InitialBandwidth = 0,
            MaxCombinedReliableMessageCount = 10,
            MaxCombinedReliableMessageSize = 100,
            MaxConnectionAttempt = 5,
            MaxSentMessageQueueSize = 256,
            MinUpdateTimeout = 20,
            NetworkDropThreshold = 10,
            OverflowDropThreshold = 10,
            PacketSize = 1452,
            PingTimeout = 500,
            ReducedPingTimeout = 100,
            ResendTimeout = 500,
            SendDelay = 20,
            UdpSocketReceiveBufferMaxSize = 0,
            UsePlatformSpecificProtocols = false,
            WebSocketReceiveBufferMaxSize = 0
        };

        // Channel IDs are assigned in the order they are added, and the static Channel fields keep
        // them for later sends.
        Channel.Reliable = config.AddChannel(QosType.ReliableSequenced);
        Channel.Unsequenced = config.AddChannel(QosType.Reliable);
        Channel.Unreliable = config.AddChannel(QosType.UnreliableSequenced);
        Channel.Fragmented = config.AddChannel(QosType.ReliableFragmented);

        ConnectionConfig.Validate(config);

        HostTopology topology = new HostTopology(config, connectionCount)
        {
            MessagePoolSizeGrowthFactor = 0.75f,
            ReceivedMessagePoolSize = 4096,
            SentMessagePoolSize = 4096
        };

        int host;
        // A positive port binds that port; zero or less lets the transport choose one.
        if (port > 0)
        {
            host = NetworkTransport.AddHost(topology, port);
        }
        else
        {
            host = NetworkTransport.AddHost(topology);
        }

        // A negative ID is logged and the application is asked to quit, but the value is still
        // returned.
        if (host < 0)
        {
            Debug.Log("Invalid Host ID: " + host);
            Application.Quit();
        }

        return host;
    }

    protected abstract void UpdateHandlers();

    /// <summary>
    /// Picks the writer call from the runtime type; a value of any type not listed writes nothing.
    /// </summary>
    protected void WriteObject(object o)
    {
        if (o is int)
        {
            writer.Write((int)o);
        }
        else if (o is short)
        {
            writer.Write((short)o);
        }
        else if (o is byte)
        {
            writer.Write((byte)o);
        }
        else if (o is sbyte)
        {
            writer.Write((sbyte)o);
        }
        else if (o is Vector3)
        {
            writer.Write((Vector3)o);
        }
        else if (o is Quaternion)
        {
            writer.Write((Quaternion)o);
        }
        else if (o is bool)
        {
            writer.Write((bool)o);
        }
        else if (o is float)
        {
            writer.Write((float)o);
        }
        else if (o is string)
        {
            writer.Write((string)o);
        }
        else if (o is byte[])
        {
            writer.WriteBytesFull((byte[])o);
        }
        else if (o is SizedArray)
        {
            SizedArray array = (SizedArray)o;
            // Only the first size bytes of the array are written, along with that size.
            writer.WriteBytesAndSize(array.array, array.size);
        }
    }

    void OnApplicationQuit()
    {
        NetworkTransport.Shutdown();
    }
}
