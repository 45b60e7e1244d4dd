// Stand-in for the game's master server and web server (not part of the game's files): game servers
// report themselves over the engine's transport (MasterPacket Info: name and max players; PlayerCount),
// and the client reads over HTTP the server list (the servers that sent their Info; two strings and two
// bytes a server, as ServersMenu reads them), the news text and the latest version.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine.Networking;
using UnityEngine.Networking.Types;

class GameServer
{
    public string name;
    public string address;
    public byte players;
    public byte max;
}

static class Program
{
    static readonly Dictionary<int, GameServer> servers = new Dictionary<int, GameServer>();

    /// <summary>Usage: MasterServer [masterPort] [httpPort] [news] [version]</summary>
    static void Main(string[] args)
    {
        int masterPort = args.Length > 0 ? int.Parse(args[0]) : 5556;
        int httpPort = args.Length > 1 ? int.Parse(args[1]) : 5557;
        string news = args.Length > 2 ? args[2] : "Welcome!";
        string version = args.Length > 3 ? args[3] : "1.0";

        NetworkTransport.Init(new GlobalConfig());
        ConnectionConfig config = new ConnectionConfig();
        config.AddChannel(QosType.ReliableSequenced);
        config.AddChannel(QosType.Reliable);
        config.AddChannel(QosType.UnreliableSequenced);
        config.AddChannel(QosType.ReliableFragmented);
        int host = NetworkTransport.AddHost(new HostTopology(config, 256), masterPort);
        if (host < 0)
        {
            Console.Error.WriteLine("Cannot listen on master port " + masterPort);
            Environment.Exit(1);
        }

        HttpListener http;
        while (true)
        {
            http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
            try
            {
                http.Start();
                break;
            }
            catch (ArgumentNullException)
            {
                // The runtime's listener can fail so when a connection is already waiting on the port: a new one tries again.
                Thread.Sleep(100);
            }
        }
        new Thread(() => Serve(http, news, version)) { IsBackground = true }.Start();
        Console.WriteLine("Master server on port " + masterPort + ", web server on http://127.0.0.1:" + httpPort + "/ (servers, news, version)");

        byte[] buffer = new byte[8192];
        while (true)
        {
            int connection, channel, size;
            byte error;
            NetworkEventType type = NetworkTransport.ReceiveFromHost(host, out connection, out channel, buffer, buffer.Length, out size, out error);
            lock (servers)
            {
                switch (type)
                {
                    case NetworkEventType.ConnectEvent:
                        string address;
                        int port;
                        NetworkID network;
                        NodeID node;
                        NetworkTransport.GetConnectionInfo(host, connection, out address, out port, out network, out node, out error);
                        servers[connection] = new GameServer { address = address };
                        break;
                    case NetworkEventType.DataEvent:
                        NetworkReader reader = new NetworkReader(buffer);
                        GameServer server = servers[connection];
                        if (reader.ReadByte() == MasterPacket.Info)
                        {
                            server.name = reader.ReadString();
                            server.max = reader.ReadByte();
                            Console.WriteLine("Server listed: " + server.name + " at " + server.address);
                        }
                        else
                        {
                            server.players = reader.ReadByte();
                        }
                        break;
                    case NetworkEventType.DisconnectEvent:
                        servers.Remove(connection);
                        break;
                    case NetworkEventType.Nothing:
                        Monitor.Wait(servers, 10);
                        break;
                }
            }
        }
    }

    static void Serve(HttpListener http, string news, string version)
    {
        while (true)
        {
            HttpListenerContext context = http.GetContext();
            byte[] body;
            switch (context.Request.Url.AbsolutePath)
            {
                case "/servers":
                    MemoryStream stream = new MemoryStream();
                    BinaryWriter writer = new BinaryWriter(stream);
                    lock (servers)
                    {
                        foreach (GameServer server in servers.Values.Where(s => s.name != null))
                        {
                            writer.Write(server.name);
                            writer.Write(server.address);
                            writer.Write(server.players);
                            writer.Write(server.max);
                        }
                    }
                    body = stream.ToArray();
                    break;
                case "/news":
                    body = Encoding.UTF8.GetBytes(news);
                    break;
                case "/version":
                    body = Encoding.UTF8.GetBytes(version);
                    break;
                default:
                    context.Response.StatusCode = 404;
                    body = new byte[0];
                    break;
            }
            try
            {
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (HttpListenerException)
            {
                // The client hung up before the answer was written.
            }
        }
    }
}
