// Stand-in for the Unity engine: background ICMP ping of an IPv4 address.
using System;
using System.Threading.Tasks;
using System.Net.NetworkInformation;

namespace UnityEngine
{
    public class Ping
    {
        private readonly System.Net.NetworkInformation.Ping pinger = new System.Net.NetworkInformation.Ping();
        private volatile bool done;
        private int roundTrip = -1;

        public Ping(string address)
        {
            // A host name is accepted here too, unlike Unity, which takes only a numeric IP
            // address.
            Task.Run(() => Send(address));
        }

        public bool isDone
        {
            get { return done; }
        }

        // Round-trip milliseconds; -1 until done, or when the ping failed.
        public int time
        {
            get { return done ? roundTrip : -1; }
        }

        public void DestroyPing()
        {
            pinger.Dispose();
        }

        private async Task Send(string address)
        {
            try
            {
                PingReply reply = await pinger.SendPingAsync(address);
                if (reply.Status == IPStatus.Success)
                {
                    roundTrip = (int)reply.RoundtripTime;
                }
            }
            catch (Exception)
            {
            }
            done = true;
        }
    }
}
