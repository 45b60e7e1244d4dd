// Stand-in for the Unity engine: message transport between processes over loopback TCP.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    // Every message travels as [channel byte][int32 length][payload]. TCP delivers each one whole
    // and in order, which meets every QosType. Socket work runs on background threads; the events
    // they produce wait in a queue per host until ReceiveFromHost takes them.
    public static class NetworkTransport
    {
        private class NetEvent
        {
            public NetworkEventType type;
            public int connectionId;
            public int channelId;
            public byte[] data;
            public byte error;
        }

        private class Connection
        {
            public int id;
            public Socket socket;
            public NetworkStream stream;
            public IPEndPoint remote;
            public bool closed;
        }

        private class Host
        {
            public HostTopology topology;
            public Socket listener;
            public int nextConnectionId = 1;
            public Dictionary<int, Connection> connections = new Dictionary<int, Connection>();
            public ConcurrentQueue<NetEvent> events = new ConcurrentQueue<NetEvent>();
        }

        // Guards the host list, the connection tables, the closed flags and the sockets' writes.
        private static readonly object sync = new object();
        private static List<Host> hosts = new List<Host>();

        /// <summary>
        /// The config is ignored here, since there is no transport thread to set up.
        /// </summary>
        public static void Init(GlobalConfig config)
        {
        }

        public static int AddHost(HostTopology topology)
        {
            return AddHost(topology, 0);
        }

        // A port above zero opens a listening socket; otherwise the host only connects out.
        public static int AddHost(HostTopology topology, int port)
        {
            Host host = new Host { topology = topology };
            // In this stub, port zero means no listening socket at all. In Unity, zero lets the
            // system choose a port, and the host can still be connected to.
            if (port > 0)
            {
                Socket listener = NewSocket();
                try
                {
                    listener.Bind(new IPEndPoint(IPAddress.IPv6Any, port));
                    listener.Listen(64);
                }
                catch (SocketException)
                {
                    listener.Close();
                    return -1;
                }
                host.listener = listener;
                StartThread(() => AcceptLoop(host, listener));
            }
            lock (sync)
            {
                hosts.Add(host);
                return hosts.Count - 1;
            }
        }

        public static int Connect(int hostId, string address, int port, int exeptionConnectionId, out byte error)
        {
            Connection connection;
            Host host;
            lock (sync)
            {
                host = GetHost(hostId);
                if (host == null)
                {
                    error = (byte)NetworkError.WrongHost;
                    return 0;
                }
                if (host.connections.Count >= host.topology.MaxDefaultConnections)
                {
                    error = (byte)NetworkError.NoResources;
                    return 0;
                }
                connection = AddConnection(host);
            }
            // Only one attempt is made, and it is bounded by ConnectTimeout. Unity repeats
            // attempts up to MaxConnectionAttempt, and exeptionConnectionId goes unused here.
            int timeout = (int)host.topology.DefaultConfig.ConnectTimeout;
            Task.Run(() => ConnectAsync(host, connection, address, port, timeout));
            error = (byte)NetworkError.Ok;
            return connection.id;
        }

        /// <summary>
        /// This stub never checks the channel id or the size against the topology. Unity reports
        /// WrongChannel for an unknown channel and MessageToLong for a message too big for its
        /// channel.
        /// </summary>
        public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
        {
            byte[] frame = new byte[size + 5];
            frame[0] = (byte)channelId;
            BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(1), size);
            Array.Copy(buffer, 0, frame, 5, size);
            lock (sync)
            {
                Connection connection = GetConnection(hostId, connectionId, out error);
                if (connection == null)
                {
                    return false;
                }
                if (connection.stream == null)
                {
                    error = (byte)NetworkError.WrongConnection;
                    return false;
                }
                SocketError socketError;
                connection.socket.Send(frame, 0, frame.Length, SocketFlags.None, out socketError);
                if (socketError != SocketError.Success)
                {
                    error = (byte)NetworkError.WrongConnection;
                    return false;
                }
            }
            return true;
        }

        public static NetworkEventType ReceiveFromHost(int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            connectionId = 0;
            channelId = 0;
            receivedSize = 0;
            Host host;
            lock (sync)
            {
                host = GetHost(hostId);
            }
            if (host == null)
            {
                error = (byte)NetworkError.WrongHost;
                return NetworkEventType.Nothing;
            }
            NetEvent e;
            if (!host.events.TryDequeue(out e))
            {
                error = (byte)NetworkError.Ok;
                return NetworkEventType.Nothing;
            }
            connectionId = e.connectionId;
            channelId = e.channelId;
            error = e.error;
            if (e.type == NetworkEventType.DataEvent)
            {
                receivedSize = e.data.Length;
                if (e.data.Length > bufferSize)
                {
                    error = (byte)NetworkError.MessageToLong;
                }
                else
                {
                    Array.Copy(e.data, buffer, e.data.Length);
                }
            }
            return e.type;
        }

        // The peer gets a DisconnectEvent; this side gets none.
        public static bool Disconnect(int hostId, int connectionId, out byte error)
        {
            lock (sync)
            {
                Connection connection = GetConnection(hostId, connectionId, out error);
                if (connection == null)
                {
                    return false;
                }
                Close(hosts[hostId], connection);
            }
            return true;
        }

        public static void GetConnectionInfo(int hostId, int connectionId, out string address, out int port, out NetworkID network, out NodeID dstNode, out byte error)
        {
            address = string.Empty;
            port = 0;
            network = NetworkID.Invalid;
            dstNode = NodeID.Invalid;
            lock (sync)
            {
                Connection connection = GetConnection(hostId, connectionId, out error);
                if (connection == null || connection.remote == null)
                {
                    error = (byte)NetworkError.WrongConnection;
                    return;
                }
                address = connection.remote.Address.ToString();
                port = connection.remote.Port;
            }
        }

        // Milliseconds since boot: the same clock in every process on this machine.
        public static int GetNetworkTimestamp()
        {
            return Environment.TickCount;
        }

        /// <summary>
        /// Both stamps come from Environment.TickCount, so the delay means something only for a
        /// peer on the same machine; a negative difference is returned as 0. Unity's network
        /// timestamps are also meant to be compared between machines.
        /// </summary>
        public static int GetRemoteDelayTimeMS(int hostId, int connectionId, int remoteTime, out byte error)
        {
            error = (byte)NetworkError.Ok;
            return Math.Max(0, GetNetworkTimestamp() - remoteTime);
        }

        // Closes every host and connection and forgets them, so host ids start again at 0.
        public static void Shutdown()
        {
            lock (sync)
            {
                foreach (Host host in hosts)
                {
                    if (host.listener != null)
                    {
                        host.listener.Close();
                    }
                    foreach (Connection connection in new List<Connection>(host.connections.Values))
                    {
                        Close(host, connection);
                    }
                }
                hosts = new List<Host>();
            }
        }

        private static Socket NewSocket()
        {
            Socket socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
            socket.DualMode = true;
            return socket;
        }

        private static void StartThread(ThreadStart start)
        {
            Thread thread = new Thread(start);
            thread.IsBackground = true;
            thread.Start();
        }

        private static Host GetHost(int hostId)
        {
            return hostId >= 0 && hostId < hosts.Count ? hosts[hostId] : null;
        }

        private static Connection GetConnection(int hostId, int connectionId, out byte error)
        {
            Host host = GetHost(hostId);
            if (host == null)
            {
                error = (byte)NetworkError.WrongHost;
                return null;
            }
            Connection connection;
            if (!host.connections.TryGetValue(connectionId, out connection))
            {
                error = (byte)NetworkError.WrongConnection;
                return null;
            }
            error = (byte)NetworkError.Ok;
            return connection;
        }

        private static Connection AddConnection(Host host)
        {
            Connection connection = new Connection { id = host.nextConnectionId++ };
            host.connections.Add(connection.id, connection);
            return connection;
        }

        // Called under the lock.
        private static void Open(Connection connection, Socket socket)
        {
            socket.NoDelay = true;
            connection.socket = socket;
            connection.stream = new NetworkStream(socket);
            connection.remote = (IPEndPoint)socket.RemoteEndPoint;
        }

        // Called under the lock. A connection still being opened is closed by its connect task.
        private static void Close(Host host, Connection connection)
        {
            connection.closed = true;
            host.connections.Remove(connection.id);
            if (connection.socket != null)
            {
                try
                {
                    connection.socket.Shutdown(SocketShutdown.Both);
                }
                catch (SocketException)
                {
                }
                connection.socket.Close();
            }
        }

        private static void Enqueue(Host host, NetworkEventType type, Connection connection, int channelId, byte[] data, NetworkError error)
        {
            host.events.Enqueue(new NetEvent { type = type, connectionId = connection.id, channelId = channelId, data = data, error = (byte)error });
        }

        private static async Task ConnectAsync(Host host, Connection connection, string address, int port, int timeout)
        {
            Socket socket = NewSocket();
            bool connected = true;
            using (CancellationTokenSource cancel = new CancellationTokenSource(timeout))
            {
                try
                {
                    await socket.ConnectAsync(address, port, cancel.Token);
                }
                catch (Exception)
                {
                    connected = false;
                }
            }
            lock (sync)
            {
                if (connection.closed)
                {
                    socket.Close();
                    return;
                }
                if (!connected)
                {
                    socket.Close();
                    connection.closed = true;
                    host.connections.Remove(connection.id);
                    Enqueue(host, NetworkEventType.DisconnectEvent, connection, 0, null, NetworkError.Timeout);
                    return;
                }
                Open(connection, socket);
                Enqueue(host, NetworkEventType.ConnectEvent, connection, 0, null, NetworkError.Ok);
            }
            StartThread(() => ReceiveLoop(host, connection));
        }

        private static void AcceptLoop(Host host, Socket listener)
        {
            while (true)
            {
                Socket socket;
                try
                {
                    socket = listener.Accept();
                }
                catch (Exception)
                {
                    return;
                }
                Connection connection = null;
                lock (sync)
                {
                    if (hosts.Contains(host) && host.connections.Count < host.topology.MaxDefaultConnections)
                    {
                        connection = AddConnection(host);
                        Open(connection, socket);
                        Enqueue(host, NetworkEventType.ConnectEvent, connection, 0, null, NetworkError.Ok);
                    }
                }
                if (connection == null)
                {
                    socket.Close();
                }
                else
                {
                    StartThread(() => ReceiveLoop(host, connection));
                }
            }
        }

        private static void ReceiveLoop(Host host, Connection connection)
        {
            byte[] header = new byte[5];
            try
            {
                while (true)
                {
                    connection.stream.ReadExactly(header, 0, 5);
                    byte[] data = new byte[BinaryPrimitives.ReadInt32LittleEndian(header.AsSpan(1))];
                    connection.stream.ReadExactly(data, 0, data.Length);
                    Enqueue(host, NetworkEventType.DataEvent, connection, header[0], data, NetworkError.Ok);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
            lock (sync)
            {
                if (!connection.closed)
                {
                    Close(host, connection);
                    Enqueue(host, NetworkEventType.DisconnectEvent, connection, 0, null, NetworkError.Ok);
                }
            }
        }
    }
}
